// Stand-in for the Unity engine's UI: sizes set by hand for one element of a layout; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        public virtual bool ignoreLayout { get; set; }

        public virtual float minWidth { get; set; } = -1f;

        public virtual float minHeight { get; set; } = -1f;

        public virtual float preferredWidth { get; set; } = -1f;

        public virtual float preferredHeight { get; set; } = -1f;

        public virtual float flexibleWidth { get; set; } = -1f;

        public virtual float flexibleHeight { get; set; } = -1f;

        public virtual int layoutPriority
        {
            get { return 1; }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }
    }
}
