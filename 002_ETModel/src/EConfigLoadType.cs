namespace ETModel
{
    /// <summary>
    /// When the hotfix part's categories load. Its value shares no bit with the client's AppType
    /// flags, so ConfigComponent.Load at boot passes these categories by.
    /// </summary>
    public enum EConfigLoadType
    {
        Load_1_LoadBeforeBattle = 1,
    }
}
