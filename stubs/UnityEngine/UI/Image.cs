// Stand-in for the Unity engine's UI: a graphic showing a sprite.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>How much of the image is shown when it is filled, from 0 to 1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sizes the rectangle to the sprite's size in pixels; a missing or empty sprite leaves it as it is.</summary>
        public virtual void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null)
            {
                return;
            }
            Rect r = m_Sprite.rect;
            if (r.width <= 0f || r.height <= 0f)
            {
                return;
            }
            rectTransform.sizeDelta = new Vector2(r.width, r.height);
        }
    }
}
