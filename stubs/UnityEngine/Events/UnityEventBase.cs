// Stand-in for the Unity engine's UI events: the list of listeners shared by every UnityEvent.
using System;
using System.Collections.Generic;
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
}
