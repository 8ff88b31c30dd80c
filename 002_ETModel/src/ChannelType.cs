namespace ETModel
{
    /// <summary>
    /// 连接通道类型
    /// </summary>
    public enum ChannelType
    {
        /// <summary>
        /// Connect is 0, so a default ChannelType reads as Connect.
        /// </summary>
        Connect,
        Accept,
    }
}
