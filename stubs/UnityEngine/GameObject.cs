// Stand-in for the Unity engine: a scene object holding a transform and components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_IsPlaceholder;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            if (components == null)
            {
                return;
            }
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool asset, bool rectTransform)
        {
            m_Name = name;
            m_IsAsset = asset;
            Transform t = rectTransform ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
            if (!asset)
            {
                PlayerLoop.RegisterObject(this);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public string tag
        {
            get { return m_Tag; }
            // This stub keeps any string, while Unity rejects a tag that is not defined in the
            // project's tag settings with an error.
            set { m_Tag = value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf)
                {
                    return false;
                }
                Transform p = m_Transform.m_Parent;
                return p == null || p.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now && !m_IsAsset)
            {
                if (now)
                {
                    PlayerLoop.Activate(this);
                }
                else
                {
                    PlayerLoop.Deactivate(this);
                }
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in PlayerLoop.LiveObjects())
            {
                if (!go.activeInHierarchy || go.m_Name != parts[parts.Length - 1])
                {
                    continue;
                }
                Transform t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    if (parts[i].Length == 0)
                    {
                        ok = i == 0 && t.m_Parent == null;
                        break;
                    }
                    t = t.m_Parent;
                    ok = t != null && t.m_GameObject.m_Name == parts[i];
                }
                if (ok)
                {
                    return go;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            return AddComponent(type, -1);
        }

        /// <summary>Adds a component; with fillDepth of 0 or more it first gets placeholder content, before Awake.</summary>
        internal Component AddComponent(Type type, int fillDepth)
        {
            if (type == typeof(Transform))
            {
                return m_Transform;
            }
            if (type == typeof(RectTransform))
            {
                RectTransform existing = m_Transform as RectTransform;
                return existing != null ? existing : m_Transform.ReplaceWithRect();
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.FullName);
                return null;
            }
            AddRequired(type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (fillDepth >= 0)
            {
                Placeholder.Fill(c, fillDepth);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !m_IsAsset)
            {
                PlayerLoop.RegisterBehaviour(mb);
                if (activeInHierarchy)
                {
                    PlayerLoop.AwakeAndEnable(mb);
                }
            }
            return c;
        }

        private void AddRequired(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new Type[] { r.m_Type0, r.m_Type1 })
                {
                    if (t != null && t != type && FindComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        internal Component FindOrAddComponent(Type type)
        {
            Component c = FindComponent(type);
            // On a placeholder object, this stub adds and fills a missing component whose type
            // Placeholder.CanAdd accepts, so both GetComponent overloads return it. Unity's
            // GetComponent never adds a component and gives null when none is found.
            if (c == null && m_IsPlaceholder && Placeholder.CanAdd(type))
            {
                c = AddComponent(type, Placeholder.Depth(this));
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)FindOrAddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return FindOrAddComponent(type);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T)
                {
                    results.Add((T)(object)c);
                }
            }
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive, false);
            return list.ToArray();
        }

        private bool CollectInChildren<T>(List<T> list, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T)
                {
                    list.Add((T)(object)c);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                if (child.m_GameObject.CollectInChildren(list, includeInactive, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && c is T)
                    {
                        return (T)(object)c;
                    }
                }
            }
            return default(T);
        }

        internal void SendMessageToAll(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour))
                {
                    continue;
                }
                MethodInfo mi = PlayerLoop.FindMessageMethod(c.GetType(), methodName, hasValue);
                if (mi == null)
                {
                    continue;
                }
                received = true;
                object[] args = new object[mi.GetParameters().Length];
                if (args.Length == 1)
                {
                    args[0] = hasValue ? value : null;
                }
                PlayerLoop.Call(c, mi, args);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
