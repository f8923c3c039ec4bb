// Stand-in for the Unity engine's UI events: the list of listeners shared by every UnityEvent, and
// the calls a prefab wires in its content, which run first.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners added from code are not serialized, so they are kept outside the event's fields:
        // a copy made by Instantiate starts without them, as in Unity.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Calls =
            new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        // Calls wired in a prefab are serialized: Instantiate copies them and points their objects at the copies.
        [SerializeField]
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        private List<Delegate> Calls
        {
            get { return s_Calls.GetValue(this, e => new List<Delegate>()); }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            Calls.RemoveAll(d => d.Equals(call));
        }

        /// <summary>Wires target's method, called with argument, as the prefab's own wiring does.</summary>
        internal void AddPersistentCall(Object target, string methodName, Object argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        /// <summary>Runs the wired calls whose target is still there, before the listeners added from code.</summary>
        protected void InvokePersistentCalls()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                MethodInfo method = call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new[] { call.argument.GetType() }, null);
                method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, new object[] { call.argument }, null);
            }
        }

        /// <summary>A snapshot of the listeners, so a listener may add or remove listeners while the event runs.</summary>
        protected Delegate[] GetCalls()
        {
            return Calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }
    }

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public Object argument;
    }
}
