// Stand-in for the Unity engine: blank asset types. Text assets hold their file's text; the others
// hold no pixels, sound or glyphs, only what the game reads from them.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Bytes); }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }
    }

    public class Texture : Object
    {
        internal int m_Width = 100;
        internal int m_Height = 100;

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        internal Texture2D()
        {
        }
    }

    public class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = pivot;
            s.m_Name = texture != null ? texture.name : "";
            return s;
        }

        internal static Sprite Blank(string name)
        {
            Texture2D tex = new Texture2D();
            tex.m_Name = name;
            Sprite s = Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            return s;
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
        }
    }

    public class Material : Object
    {
        private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        private readonly System.Collections.Generic.Dictionary<string, float> m_Floats = new System.Collections.Generic.Dictionary<string, float>();

        /// <summary>Shader properties are kept by name; they have no effect without rendering.</summary>
        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    public class AudioClip : Object
    {
    }

    public class Font : Object
    {
    }

    public class Motion : Object
    {
    }

    public class AnimationClip : Motion
    {
        public float length;
    }

    public class ScriptableObject : Object
    {
    }
}
