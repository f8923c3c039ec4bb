// Stand-in for the Unity engine: the object hierarchy with local and world position, rotation and scale.
// World position is the parent's world position plus the parent's world scale times the local
// position; rotation is kept but does not turn positions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            get
            {
                if (m_Parent == null)
                {
                    return m_LocalPosition;
                }
                Vector3 s = m_Parent.WorldScale;
                Vector3 p = m_Parent.position;
                return new Vector3(p.x + s.x * m_LocalPosition.x, p.y + s.y * m_LocalPosition.y, p.z + s.z * m_LocalPosition.z);
            }
            set
            {
                if (m_Parent == null)
                {
                    m_LocalPosition = value;
                    return;
                }
                Vector3 s = m_Parent.WorldScale;
                Vector3 p = m_Parent.position;
                m_LocalPosition = new Vector3(Div(value.x - p.x, s.x), Div(value.y - p.y, s.y), Div(value.z - p.z, s.z));
            }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        internal Vector3 WorldScale
        {
            get
            {
                if (m_Parent == null)
                {
                    return m_LocalScale;
                }
                Vector3 s = m_Parent.WorldScale;
                return new Vector3(s.x * m_LocalScale.x, s.y * m_LocalScale.y, s.z * m_LocalScale.z);
            }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        internal Quaternion WorldRotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.WorldRotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.WorldRotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return WorldRotation.eulerAngles; }
            set { WorldRotation = Quaternion.Euler(value); }
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent)
            {
                return;
            }
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogError("SetParent: a transform cannot be parented to itself or its children.");
                    return;
                }
            }
            Vector3 worldPos = position;
            Vector3 worldScale = WorldScale;
            Quaternion worldRot = WorldRotation;
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = ReferenceEquals(p, null) || p.m_Destroyed ? null : p;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                WorldRotation = worldRot;
                Vector3 ps = m_Parent == null ? Vector3.one : m_Parent.WorldScale;
                m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive && !go.m_IsAsset)
            {
                if (nowActive)
                {
                    PlayerLoop.Activate(go);
                }
                else
                {
                    PlayerLoop.Deactivate(go);
                }
            }
        }

        /// <summary>Finds a direct child by name, or a descendant by a path such as "a/b".</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform c in t.m_Children)
                {
                    if (c.m_GameObject.m_Name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    // Under a placeholder GameObject a missing child is made with that name
                    // instead of failing. Unity's Find gives null whenever a name along the path
                    // is missing, so some lookups succeed here that fail in Unity.
                    if (!t.m_GameObject.m_IsPlaceholder)
                    {
                        return null;
                    }
                    next = Placeholder.NewChild(t, part).m_Transform;
                }
                t = next;
            }
            return t;
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                // Unity throws a UnityException with this message; this stub throws
                // ArgumentOutOfRangeException instead, so a catch written for one does not catch
                // the other.
                throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            }
            return m_Children[index];
        }

        public int GetSiblingIndex()
        {
            // A transform without a parent always reports 0 here; in Unity a root object reports
            // its place among the scene's root objects.
            return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // Root transforms are left unchanged in this stub; Unity reorders them among the
            // scene's root objects.
            if (m_Parent == null)
            {
                return;
            }
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            index = Math.Max(0, Math.Min(index, list.Count));
            list.Insert(index, this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                yield return m_Children[i];
            }
        }

        /// <summary>Puts a RectTransform in this transform's place on its GameObject and in the hierarchy.</summary>
        internal RectTransform ReplaceWithRect()
        {
            RectTransform rt = new RectTransform();
            rt.m_GameObject = m_GameObject;
            rt.m_Parent = m_Parent;
            rt.m_LocalPosition = m_LocalPosition;
            rt.m_LocalRotation = m_LocalRotation;
            rt.m_LocalScale = m_LocalScale;
            rt.m_Children.AddRange(m_Children);
            foreach (Transform c in m_Children)
            {
                c.m_Parent = rt;
            }
            if (m_Parent != null)
            {
                int i = m_Parent.m_Children.IndexOf(this);
                m_Parent.m_Children[i] = rt;
            }
            int k = m_GameObject.m_Components.IndexOf(this);
            m_GameObject.m_Components[k] = rt;
            m_GameObject.m_Transform = rt;
            m_Children.Clear();
            m_Parent = null;
            m_Destroyed = true;
            return rt;
        }
    }

    public class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // Here anchoredPosition is just the x and y of localPosition. In Unity it is measured
            // from the anchors' reference point, so the two differ whenever that point is not at
            // the parent's pivot.
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        /// <summary>The rectangle in local space: its size is the parent's size times the anchor span plus sizeDelta, placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                float w = m_SizeDelta.x;
                float h = m_SizeDelta.y;
                RectTransform p = m_Parent as RectTransform;
                if (p != null)
                {
                    Rect pr = p.rect;
                    w += pr.width * (m_AnchorMax.x - m_AnchorMin.x);
                    h += pr.height * (m_AnchorMax.y - m_AnchorMin.y);
                }
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x - m_SizeDelta.x * m_Pivot.x, a.y - m_SizeDelta.y * m_Pivot.y);
            }
            set
            {
                Vector2 old = offsetMin;
                Vector2 d = new Vector2(value.x - old.x, value.y - old.y);
                m_SizeDelta = new Vector2(m_SizeDelta.x - d.x, m_SizeDelta.y - d.y);
                Vector2 a = anchoredPosition;
                anchoredPosition = new Vector2(a.x + d.x * (1f - m_Pivot.x), a.y + d.y * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x + m_SizeDelta.x * (1f - m_Pivot.x), a.y + m_SizeDelta.y * (1f - m_Pivot.y));
            }
            set
            {
                Vector2 old = offsetMax;
                Vector2 d = new Vector2(value.x - old.x, value.y - old.y);
                m_SizeDelta = new Vector2(m_SizeDelta.x + d.x, m_SizeDelta.y + d.y);
                Vector2 a = anchoredPosition;
                anchoredPosition = new Vector2(a.x + d.x * m_Pivot.x, a.y + d.y * m_Pivot.y);
            }
        }
    }
}
