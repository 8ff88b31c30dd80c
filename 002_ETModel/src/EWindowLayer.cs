namespace ETModel
{
    /// <summary>
    /// EWindow的层次枚举
    /// </summary>
    public enum EWindowLayer
    {
        /// <summary>
        /// 隐藏
        /// </summary>
        Hiden,
        /// <summary>
        /// 低层
        /// </summary>
        Low,
        /// <summary>
        /// 默认层
        /// </summary>
        Default,
        /// <summary>
        /// 顶层
        /// </summary>
        Top,
        /// <summary>
        /// 弹窗层
        /// </summary>
        Pop,
        /// <summary>
        /// 弹出顶层
        /// </summary>
        PopTop
    }
}
