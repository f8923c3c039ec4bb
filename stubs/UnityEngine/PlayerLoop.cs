// Stand-in for the Unity engine: the frame runner. It keeps the live objects, calls the scripts'
// lifecycle methods, steps coroutines and invokes, and advances simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private const BindingFlags InstanceAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float interval;
            public bool cancelled;
        }

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, Type), MethodInfo>();

        /// <summary>Runs n frames.</summary>
        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames until s simulated seconds have passed.</summary>
        public static void Seconds(float s)
        {
            double end = Time.s_Time + s - 1e-6;
            while (Time.s_Time < end)
            {
                RunFrame();
            }
        }

        /// <summary>Destroys every live object at once, forgets loaded assets and pending invokes, and sets time back to 0.</summary>
        public static void Reset()
        {
            for (int round = 0; round < 10 && s_Objects.Count > 0; round++)
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                    {
                        DestroyGameObjectNow(go);
                    }
                }
                foreach (GameObject go in s_Objects.ToArray())
                {
                    DestroyGameObjectNow(go);
                }
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            Resources.ClearCache();
            Input.Reset();
            Time.s_Time = 0;
            Time.s_DeltaTime = 0f;
            Time.s_FrameCount = 0;
        }

        /// <summary>Sends OnApplicationPause(paused) to every active, enabled behaviour.</summary>
        public static void ApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationFocus(focus) to every active, enabled behaviour.</summary>
        public static void ApplicationFocus(bool focus)
        {
            Broadcast("OnApplicationFocus", focus);
        }

        /// <summary>Sends OnApplicationQuit to every active, enabled behaviour.</summary>
        public static void ApplicationQuit()
        {
            Broadcast("OnApplicationQuit", null);
        }

        private static void Broadcast(string method, object arg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (Runnable(mb) && mb.m_Awoken)
                {
                    CallLifecycle(mb, method, arg);
                }
            }
        }

        private static void RunFrame()
        {
            int rate = Application.targetFrameRate;
            // Each frame advances time by exactly 1/targetFrameRate seconds, or 1/30 when the rate
            // is 0 or below, so a rate of 60 adds about 0.0167 per frame. Unity instead measures
            // the real time that passed between frames.
            float dt = 1f / (rate <= 0 ? 30 : rate);
            Time.s_FrameCount++;
            Time.s_DeltaTime = dt;
            Time.s_Time += dt;

            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (!mb.m_Started && mb.m_Awoken && Runnable(mb))
                    {
                        any = true;
                        mb.m_Started = true;
                        CallLifecycle(mb, "Start");
                    }
                }
            }
            // This loop never runs FixedUpdate or a physics step, whereas Unity calls FixedUpdate
            // zero or more times each frame before Update.
            UpdatePass("Update");
            InvokePass();
            CoroutinePass(false);
            UpdatePass("LateUpdate");
            // As in Unity, objects destroyed in this frame are gone before the end of the frame.
            DestroyPass();
            CoroutinePass(true);
            Input.EndFrame();
        }

        private static bool Runnable(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
        }

        private static void UpdatePass(string method)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && Runnable(mb))
                {
                    CallLifecycle(mb, method);
                }
            }
        }

        private static void InvokePass()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.cancelled || e.due > Time.s_Time + 1e-6)
                {
                    continue;
                }
                if (e.owner.m_Destroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                if (e.interval > 0f)
                {
                    e.due += e.interval;
                }
                else if (e.interval < 0f)
                {
                    e.cancelled = true;
                }
                MethodInfo mi = FindMethod(e.owner.GetType(), e.method, null);
                if (mi == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    e.cancelled = true;
                    continue;
                }
                Call(e.owner, mi, new object[0]);
            }
            s_Invokes.RemoveAll(x => x.cancelled);
        }

        private static void CoroutinePass(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Stopped)
                {
                    continue;
                }
                bool resume = false;
                if (endOfFrame)
                {
                    resume = co.m_Wait == Coroutine.Wait.EndOfFrame;
                }
                else if (co.m_YieldFrame < Time.s_FrameCount)
                {
                    switch (co.m_Wait)
                    {
                        case Coroutine.Wait.NextFrame:
                            resume = true;
                            break;
                        case Coroutine.Wait.Seconds:
                            resume = Time.s_Time >= co.m_ResumeAt - 1e-6;
                            break;
                        case Coroutine.Wait.Custom:
                            try
                            {
                                resume = !co.m_Custom.keepWaiting;
                            }
                            catch (Exception ex)
                            {
                                LogException(ex);
                                co.m_Done = true;
                            }
                            break;
                    }
                }
                if (resume)
                {
                    Step(co);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done || c.m_Stopped);
        }

        private static void DestroyPass()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in list)
                {
                    DestroyImmediateSafe(o);
                }
            }
        }

        private static void DestroyImmediateSafe(Object o)
        {
            try
            {
                Object.DestroyImmediate(o);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        // ---- registry ----

        internal static void RegisterObject(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        internal static List<GameObject> LiveObjects()
        {
            return new List<GameObject>(s_Objects);
        }

        // ---- lifecycle ----

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallLifecycle(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                CallEnable(mb);
            }
        }

        internal static void CallEnable(MonoBehaviour mb)
        {
            mb.m_EnableCalled = true;
            CallLifecycle(mb, "OnEnable");
        }

        internal static void CallDisable(MonoBehaviour mb)
        {
            if (mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                CallLifecycle(mb, "OnDisable");
            }
        }

        /// <summary>Called when go has become active in the hierarchy: wakes and enables its subtree.</summary>
        internal static void Activate(GameObject go)
        {
            if (go.m_IsAsset || go.m_Destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && go.activeInHierarchy)
                {
                    AwakeAndEnable(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                Activate(child.m_GameObject);
            }
        }

        /// <summary>Called when go has stopped being active in the hierarchy: disables its subtree and stops its coroutines.</summary>
        internal static void Deactivate(GameObject go)
        {
            if (go.m_IsAsset)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    StopCoroutines(mb, null);
                    CallDisable(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(child.m_GameObject);
                }
            }
        }

        internal static void QueueDestroy(Object o)
        {
            GameObject go = o as GameObject;
            if (go == null)
            {
                go = ((Component)o).m_GameObject;
            }
            if (go.m_IsAsset)
            {
                return;
            }
            if (!s_PendingDestroy.Contains(o))
            {
                s_PendingDestroy.Add(o);
            }
        }

        internal static void DestroyGameObjectNow(GameObject go)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            List<GameObject> all = new List<GameObject>();
            CollectTree(go, all);
            if (!go.m_IsAsset)
            {
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && !mb.m_Destroyed)
                        {
                            StopCoroutines(mb, null);
                            CallDisable(mb);
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && !mb.m_Destroyed && mb.m_Awoken)
                        {
                            CallLifecycle(mb, "OnDestroy");
                        }
                    }
                }
            }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components)
                {
                    Forget(c);
                }
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
        }

        internal static void DestroyComponentNow(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !c.m_GameObject.m_IsAsset)
            {
                StopCoroutines(mb, null);
                CallDisable(mb);
                if (mb.m_Awoken)
                {
                    CallLifecycle(mb, "OnDestroy");
                }
            }
            c.m_GameObject.m_Components.Remove(c);
            Forget(c);
        }

        private static void Forget(Component c)
        {
            c.m_Destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_Behaviours.Remove(mb);
                StopCoroutines(mb, null);
                CancelInvokes(mb, null);
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectTree(child.m_GameObject, all);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == owner && (routine == null || co.m_Routine == routine))
                {
                    co.m_Stopped = true;
                }
            }
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        private static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.m_Stopped || co.m_Done)
                {
                    return;
                }
                bool more;
                try
                {
                    more = co.m_Routine.MoveNext();
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    more = false;
                }
                if (co.m_Stopped)
                {
                    return;
                }
                if (!more)
                {
                    Finish(co);
                    return;
                }
                object y = co.m_Routine.Current;
                co.m_YieldFrame = Time.s_FrameCount;
                co.m_Custom = null;
                WaitForSeconds wfs = y as WaitForSeconds;
                Coroutine inner = y as Coroutine;
                CustomYieldInstruction custom = y as CustomYieldInstruction;
                IEnumerator nested = y as IEnumerator;
                if (wfs != null)
                {
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_ResumeAt = Time.s_Time + wfs.m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                }
                else if (custom != null)
                {
                    co.m_Wait = Coroutine.Wait.Custom;
                    co.m_Custom = custom;
                }
                else if (inner != null || nested != null)
                {
                    if (inner == null)
                    {
                        inner = StartCoroutine(co.m_Owner, nested);
                    }
                    if (inner.m_Done)
                    {
                        continue;
                    }
                    co.m_Wait = Coroutine.Wait.Routine;
                    inner.m_Waiters.Add(co);
                }
                else
                {
                    // Any yielded value not matched above, null included, resumes on the next
                    // frame. Unity gives some other yield instructions, such as
                    // WaitForFixedUpdate, their own timing.
                    co.m_Wait = Coroutine.Wait.NextFrame;
                }
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            Coroutine[] waiters = co.m_Waiters.ToArray();
            co.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (!w.m_Stopped && !w.m_Done && w.m_Wait == Coroutine.Wait.Routine)
                {
                    Step(w);
                }
            }
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            InvokeEntry e = new InvokeEntry();
            e.owner = owner;
            e.method = method;
            e.due = Time.s_Time + delay;
            e.interval = repeat;
            s_Invokes.Add(e);
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (e.owner == (object)owner && (method == null || e.method == method))
                {
                    e.cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (!e.cancelled && e.owner == (object)owner && e.method == method)
                {
                    return true;
                }
            }
            return false;
        }

        // ---- calling the scripts ----

        internal static void CallLifecycle(MonoBehaviour mb, string method)
        {
            CallLifecycle(mb, method, null);
        }

        /// <summary>Calls a lifecycle method by name, with one bool argument when arg is given; one that returns IEnumerator runs as a coroutine.</summary>
        private static void CallLifecycle(MonoBehaviour mb, string method, object arg)
        {
            MethodInfo mi = FindMethod(mb.GetType(), method, arg == null ? null : arg.GetType());
            if (mi == null)
            {
                return;
            }
            object result = Call(mb, mi, arg == null ? new object[0] : new object[] { arg });
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                StartCoroutine(mb, routine);
            }
        }

        /// <summary>Finds an instance method by name, private ones and base-class ones too; argType null means no parameters.</summary>
        internal static MethodInfo FindMethod(Type type, string name, Type argType)
        {
            (Type, string, Type) key = (type, name, argType);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(InstanceAll))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = mi.GetParameters();
                    if (argType == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType))
                    {
                        found = mi;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>Finds a SendMessage receiver: a method with no parameters, or with one when a value is sent.</summary>
        internal static MethodInfo FindMessageMethod(Type type, string name, bool hasValue)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (MethodInfo mi in t.GetMethods(InstanceAll))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int n = mi.GetParameters().Length;
                    if (n == (hasValue ? 1 : 0))
                    {
                        return mi;
                    }
                    if (n <= 1 && best == null)
                    {
                        best = mi;
                    }
                }
                if (best != null)
                {
                    return best;
                }
            }
            return null;
        }

        /// <summary>Calls a script method; an exception is logged as Unity does and does not reach the caller.</summary>
        internal static object Call(object target, MethodInfo mi, object[] args)
        {
            try
            {
                return mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception ex)
            {
                LogException(ex);
                return null;
            }
        }

        internal static void LogException(Exception ex)
        {
            Debug.LogError(ex.GetType().FullName + ": " + ex.Message + "\n" + ex.StackTrace);
        }
    }
}
