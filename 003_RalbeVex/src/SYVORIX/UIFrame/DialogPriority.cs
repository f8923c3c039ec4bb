namespace SYVORIX.UIFrame
{
    /// <summary>
    /// 对话框打开优先级
    /// </summary>
    enum DialogPriority
    {
        /// <summary>
        /// Larger value means more urgent: 3 opens at once, 1 always queues.
        /// </summary>
        IMMEDIATELY = 3,     //立刻弹出
        NORMAL = 2,          //正常弹出(排队)
        ALAWAYSDELAY = 1,    //总是排队
    }
}
