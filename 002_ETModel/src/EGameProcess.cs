/*
 * Top-level game stages in order; None, value 0, is the default.
 */
namespace ETModel
{
    public enum EGameProcess
    {
        None,
        MainMenu,
        Game,
        End,
    }
}
