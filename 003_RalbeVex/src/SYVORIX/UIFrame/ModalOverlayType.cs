namespace SYVORIX.UIFrame
{
    /// <summary>
    /// 模态遮罩类型. Blur and BlurZoomOut use BlurZoomOutOverlay (BlurZoomOut also shrinks the
    /// screen behind); SolidColor uses SolidColorOverlay.
    /// </summary>
    public enum ModalOverlayType
    {
        SolidColor,
        Blur,
        BlurZoomOut,
    }
}
