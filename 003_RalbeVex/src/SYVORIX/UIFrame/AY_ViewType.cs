namespace SYVORIX.UIFrame
{
    /// <summary>
    /// UI控件类型
    /// </summary>
    public enum AY_ViewType
    {
        /// <summary>
        /// 满屏界面
        /// </summary>
        Screen,

        /// <summary>
        /// 对话框
        /// </summary>
        Dialog,

        /// <summary>
        /// 抬头显示
        /// </summary>
        Hud,

        /// <summary>
        /// 加载
        /// </summary>
        Loading,

        /// <summary>
        /// 提示
        /// </summary>
        Message,

        /// <summary>
        /// 子视图
        /// </summary>
        Subview,

        /// <summary>
        /// 啥都不干,用于代替null
        /// </summary>
        None,
    }
}
