/*
 * Asset path prefixes for config data, level fragment prefabs, prop prefabs and prop materials,
 * kept as compile-time string constants.
 */
namespace ETModel
{
    public static class AAPathDefine
    {
        public const string configPath = "Assets/Res/Config";
        public const string fragmentPath = "Assets/Prefabs/LevelFragment";
        public const string propPath = "Assets/Prefabs/Prop";
        public const string propMatPath = "Assets/Res/_Material/Entity/PropMat";
    }
}
