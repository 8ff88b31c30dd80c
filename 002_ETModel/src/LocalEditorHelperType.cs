/// <summary>
/// Two modes for where a string comes from, one for editor use and one for runtime.
/// </summary>
public enum LocalEditorHelperType
{
    StaticString,                              // 编辑器使用的静态字符串(非可分离工程下获取)
    RuntimeString,                             // 游戏运行时使用字符串(可分离工程下获取)
}
