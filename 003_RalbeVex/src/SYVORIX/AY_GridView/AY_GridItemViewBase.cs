using UnityEngine;
using UnityEngine.EventSystems;

namespace SYVORIX.AY_GridView
{
    /// <summary>
    /// The view of one grid item. The grid commits the item's data to it, asks it for its size, and
    /// hears of its clicks while it is interactable.
    /// </summary>
    public class AY_GridItemViewBase : MonoBehaviour, IPointerClickHandler
    {
        public bool interactable = true;

        private GridItem _data;
        private AY_GridView _gridView;

        public GridItem data
        {
            get { return _data; }
        }

        internal void CommitData(AY_GridView gridView, GridItem item)
        {
            _gridView = gridView;
            _data = item;
            OnCommitData(item);
        }

        /// <summary>
        /// Shows the item; subclasses fill their texts and images from it.
        /// </summary>
        protected virtual void OnCommitData(GridItem item)
        {
        }

        /// <summary>
        /// The size the item takes in the grid: by default the view's own size.
        /// </summary>
        public virtual Vector2 MeasureSize(GridItem item)
        {
            RectTransform rectTransform = transform as RectTransform;
            return rectTransform != null ? rectTransform.sizeDelta : Vector2.zero;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!interactable || _gridView == null || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            _gridView.onItemPointerClick.Invoke(_data);
        }
    }
}
