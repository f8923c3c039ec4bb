using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SYVORIX.AY_GridView
{
    /// <summary>
    /// A scrolling column of items. Each item is made from a prefab (the grid's own, or one given
    /// with it) under the content, named after the prefab and its index ("CastleItem_0"), gets its
    /// data committed, and is measured once; items stack from the top, padding.top below the
    /// content's top edge, and the content's height ends padding.bottom below the last item.
    /// </summary>
    public class AY_GridView : MonoBehaviour, IDragHandler
    {
        [SerializeField]
        private GameObject m_ItemPrefab;

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectOffset m_Padding = new RectOffset();

        [SerializeField]
        private float m_Spacing = 0f;

        public class GridItemEvent : UnityEvent<GridItem>
        {
        }

        private GridItemEvent _onItemPointerClick = new GridItemEvent();
        private List<GridItem> items = new List<GridItem>();
        private List<float> itemTops = new List<float>();
        private float contentHeight = 0f;

        const float SCROLL_TIME = 0.3f;
        const float ITEM_ENTER_TIME = 0.3f;

        public GridItemEvent onItemPointerClick
        {
            get { return _onItemPointerClick; }
        }

        public RectOffset padding
        {
            get { return m_Padding; }
        }

        /// <summary>
        /// When true, items added from then on fade in.
        /// </summary>
        public bool autoItemEnterAnim { get; set; }

        /// <summary>
        /// When false, dragging does not move the content; ScrollTo still does.
        /// </summary>
        public bool scrollEnabled { get; set; }

        public void Init()
        {
            if (m_ItemPrefab == null)
            {
                m_ItemPrefab = AY_UIAssets.GetGridViewItem();
            }
            if (m_Content == null)
            {
                GameObject content = new GameObject("Content");
                m_Content = content.AddComponent<RectTransform>();
                m_Content.SetParent(transform, false);
                m_Content.anchorMin = new Vector2(0f, 1f);
                m_Content.anchorMax = new Vector2(1f, 1f);
                m_Content.pivot = new Vector2(0.5f, 1f);
                m_Content.anchoredPosition = Vector2.zero;
                m_Content.sizeDelta = Vector2.zero;
            }
            items.Clear();
            itemTops.Clear();
            contentHeight = m_Padding.top + m_Padding.bottom;
            scrollEnabled = true;
        }

        public void AddItem(string caption, Sprite icon = null, GameObject itemPrefab = null, bool interactable = true,
            Hashtable args = null)
        {
            GridItem item = new GridItem();
            item.caption = caption;
            item.icon = icon;
            item.interactable = interactable;
            item.args = args;

            GameObject prefab = itemPrefab != null ? itemPrefab : m_ItemPrefab;
            GameObject go = Instantiate(prefab, m_Content, false);
            go.name = prefab.name + "_" + items.Count;
            go.SetActive(true);
            RectTransform itemRect = go.GetAddComponent<RectTransform>();

            AY_GridItemViewBase view = go.GetComponent<AY_GridItemViewBase>();
            Vector2 size = itemRect.sizeDelta;
            if (view != null)
            {
                view.CommitData(this, item);
                size = view.MeasureSize(item);
            }

            float top = items.Count == 0 ? m_Padding.top : contentHeight - m_Padding.bottom + m_Spacing;
            itemRect.anchorMin = new Vector2(0.5f, 1f);
            itemRect.anchorMax = new Vector2(0.5f, 1f);
            itemRect.pivot = new Vector2(0.5f, 1f);
            itemRect.sizeDelta = size;
            itemRect.anchoredPosition = new Vector2((m_Padding.left - m_Padding.right) / 2f, -top);

            items.Add(item);
            itemTops.Add(top);
            contentHeight = top + size.y + m_Padding.bottom;
            m_Content.sizeDelta = new Vector2(m_Content.sizeDelta.x, contentHeight);

            if (autoItemEnterAnim)
            {
                go.GetCanvasGroup().DOFade(0f, ITEM_ENTER_TIME).From();
            }
        }

        /// <summary>
        /// Scrolls so that the item at index sits at the top, padding.top below the edge, as far
        /// as the content reaches; an index out of range does nothing.
        /// </summary>
        public void ScrollTo(int index, bool animated)
        {
            if (index < 0 || index >= items.Count)
            {
                return;
            }
            float y = ClampScroll(itemTops[index] - m_Padding.top);
            m_Content.DOKill();
            if (animated)
            {
                float delta = y - m_Content.anchoredPosition.y;
                m_Content.DOLocalMoveY(m_Content.localPosition.y + delta, SCROLL_TIME);
            }
            else
            {
                m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, y);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!scrollEnabled)
            {
                return;
            }
            m_Content.DOKill();
            float y = ClampScroll(m_Content.anchoredPosition.y + eventData.delta.y);
            m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, y);
        }

        /// <summary>
        /// Keeps the content between its top at the view's top and its bottom at the view's bottom.
        /// </summary>
        float ClampScroll(float y)
        {
            float viewHeight = (transform as RectTransform).rect.height;
            return Mathf.Clamp(y, 0f, Mathf.Max(0f, contentHeight - viewHeight));
        }
    }
}
