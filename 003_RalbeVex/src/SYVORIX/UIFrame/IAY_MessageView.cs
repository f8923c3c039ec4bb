namespace SYVORIX.UIFrame
{
    /// <summary>
    /// 浮动消息. A message view shows its text and raises onAnimComplete with its view name when it
    /// is done, so the view manager can close it and show the next message.
    /// </summary>
    public interface IAY_MessageView
    {
        AY_MsgAnimEvent onAnimComplete { get; }
        void Show(string msg, string title = null, object args = null);
    }
}
