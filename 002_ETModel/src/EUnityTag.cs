/*
 * A tag is matched by exact string, so each value must stay spelled the same as the tag set in the
 * editor.
 */
namespace ETModel
{
    /// <summary>
    /// EUnityTag.cs
    /// 定义Unity编辑器Tag字符串
    /// </summary>
    public static class EUnityTag
    {
        public const string Item = "Item";
        public const string Enemy = "Enemy";
    }
}
