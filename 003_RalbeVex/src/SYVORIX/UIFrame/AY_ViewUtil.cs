using UnityEngine;

namespace SYVORIX.UIFrame
{
    public static class AY_ViewUtil
    {
        /// <summary>
        /// Stretches the rect over its whole parent: anchors at the parent's corners and no offsets.
        /// </summary>
        public static void TransformFullParent(this RectTransform rectTransform)
        {
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// Puts the rect, at its own size, in the centre of its parent.
        /// </summary>
        public static void TransformCenterParent(this RectTransform rectTransform)
        {
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero;
        }
    }
}
