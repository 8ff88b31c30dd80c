namespace ETModel
{
    /// <summary>
    /// Names of the Facebook app events the game logs.
    /// </summary>
    public static class FBEventsKey
    {
        public const string fb_mobile_level_start = "fb_mobile_level_start";
    }
}
