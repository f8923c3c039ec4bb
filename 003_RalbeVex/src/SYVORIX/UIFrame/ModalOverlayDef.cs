using System;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// The kind of overlay the view manager puts under modal dialogs, set in the inspector.
    /// </summary>
    [Serializable]
    public class ModalOverlayDef
    {
        public ModalOverlayType type = ModalOverlayType.SolidColor;
    }
}
