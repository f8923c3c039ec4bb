// Stand-in for the Unity engine: canvases, canvas groups, cameras and renderers hold their settings;
// nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>Screen and world coordinates are the same here.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class Renderer : Component
    {
        private Material m_Material;
        private string m_SortingLayerName = "Default";
        private int m_SortingOrder;

        /// <summary>The renderer's own material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material();
                    m_Material.m_Name = name + " (Instance)";
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];
        private float m_StartWidth = 1f;
        private float m_EndWidth = 1f;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value < 0 ? 0 : value); }
        }

        public float startWidth
        {
            get { return m_StartWidth; }
            set { m_StartWidth = value; }
        }

        public float endWidth
        {
            get { return m_EndWidth; }
            set { m_EndWidth = value; }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        /// <summary>Sets the first positionCount points from the array.</summary>
        public void SetPositions(Vector3[] positions)
        {
            int n = System.Math.Min(positions.Length, m_Positions.Length);
            System.Array.Copy(positions, m_Positions, n);
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }
}
