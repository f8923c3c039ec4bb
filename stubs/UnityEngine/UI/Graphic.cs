// Stand-in for the Unity engine's UI: the base of everything drawn on a canvas; it holds colour and material, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultGraphicMaterial;

        [SerializeField]
        protected Material m_Material;

        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private bool m_RaycastTarget = true;

        /// <summary>The material a graphic uses when none is set.</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultGraphicMaterial == null)
                {
                    s_DefaultGraphicMaterial = new Material();
                    s_DefaultGraphicMaterial.name = "Default UI Material";
                }
                return s_DefaultGraphicMaterial;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>The material set on this graphic, or the default one.</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set
            {
                if (m_Material == value)
                {
                    return;
                }
                m_Material = value;
                SetMaterialDirty();
            }
        }

        /// <summary>The material after every IMaterialModifier on this GameObject has changed it, in component order.</summary>
        public virtual Material materialForRendering
        {
            get
            {
                Material current = material;
                foreach (IMaterialModifier modifier in GetComponents<IMaterialModifier>())
                {
                    current = modifier.GetModifiedMaterial(current);
                }
                return current;
            }
        }

        /// <summary>Asks for the material to be rebuilt before the next draw; nothing is drawn here, so it only marks the request.</summary>
        public virtual void SetMaterialDirty()
        {
        }
    }
}
