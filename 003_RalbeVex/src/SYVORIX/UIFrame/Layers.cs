namespace SYVORIX.UIFrame
{
    /// <summary>
    /// UI分层,相当于分辨率 其内部可以分1000层
    /// 层级太多不好查找 可以降低规则分层 只用匹配值 代表决定性分层
    /// </summary>
    public enum Layers
    {
        /// <summary>
        /// Spaced 100 apart, so each layer can stack sub-orders below the next.
        /// </summary>
        Screen = 0,             //满屏
        Overlay = 100,          //覆盖
        ScreenTutorial = 200,   //满屏教程
        Dialog = 300,           //对话框
        DlgTutorial = 400,      //对话框教程
        Effect = 500,           //特效
        Message = 1100,         //全局提示
    }
}
