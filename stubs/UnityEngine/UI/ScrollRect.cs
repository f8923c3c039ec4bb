// Stand-in for the Unity engine's UI: a scrolling area; it holds its scrollbar, no scrolling is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private Scrollbar m_VerticalScrollbar;

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set { m_VerticalScrollbar = value; }
        }
    }
}
