/*
 * A static class marked with replacement attributes, whose Awake only writes one test log line.
 */
using ETModel;
using wxb;

namespace ETHotfix.XIL
{
    [ReplaceType(typeof(StartGamePanel))]
    [AutoInitAndRelease]
    public static class XIL_GameProcessComponent
    {
        [ReplaceFunction]
        private static void Awake(GameProcessComponent world, EWindowLayer layer)
        {
            Log.TestBlue("Test XIL hotfix");
        }
    }
}
