namespace SYVORIX.UIFrame
{
    /// <summary>
    /// Marks a component on a view's GameObject that follows the view's lifecycle: the view then
    /// sends it OnViewInit, OnViewLoad, OnViewEnterBegin, OnViewEnterEnd, OnViewExitBegin,
    /// OnViewExitEnd, OnViewUnload and OnViewUninit.
    /// </summary>
    public interface IAY_ViewAttachment
    {
    }
}
