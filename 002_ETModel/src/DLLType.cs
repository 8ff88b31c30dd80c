/*
 * Assembly kinds Model, Hotfix and Editor, with values 0 to 2.
 */
namespace ETModel
{
    public enum DLLType
    {
        Model,
        Hotfix,
        Editor,
    }
}
