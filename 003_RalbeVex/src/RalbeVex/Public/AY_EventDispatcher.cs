using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalbeVex.Public
{
	/// <summary>
	/// Sends events by type to the listeners added for that type, in the order they were added.
	/// A listener is added once per type; adding it again does nothing. Listeners may add or remove
	/// listeners while an event is being sent: the change applies from the next dispatch.
	/// </summary>
	public class AY_EventDispatcher
	{
		private static AY_EventDispatcher instance;

		private readonly Dictionary<object, List<Delegate>> listeners = new Dictionary<object, List<Delegate>>();

		public static AY_EventDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AY_EventDispatcher();
				}
				return instance;
			}
		}

		public void AddListener(object eventType, AY_EventHandler handler)
		{
			Add(eventType, handler);
		}

		public void AddListener(object eventType, AY_EmptyHandler handler)
		{
			Add(eventType, handler);
		}

		public void RemoveListener(object eventType, AY_EventHandler handler)
		{
			Remove(eventType, handler);
		}

		public void RemoveListener(object eventType, AY_EmptyHandler handler)
		{
			Remove(eventType, handler);
		}

		public bool HasListener(object eventType, AY_EventHandler handler)
		{
			return Has(eventType, handler);
		}

		public bool HasListener(object eventType, AY_EmptyHandler handler)
		{
			return Has(eventType, handler);
		}

		public void UpdateListener(bool toAdd, object eventType, AY_EventHandler handler)
		{
			if (toAdd)
			{
				AddListener(eventType, handler);
			}
			else
			{
				RemoveListener(eventType, handler);
			}
		}

		public void UpdateListener(bool toAdd, object eventType, AY_EmptyHandler handler)
		{
			if (toAdd)
			{
				AddListener(eventType, handler);
			}
			else
			{
				RemoveListener(eventType, handler);
			}
		}

		/// <summary>
		/// Removes every listener, of any type, that is a method of obj.
		/// </summary>
		public void RemoveListenerOfObject(object obj)
		{
			foreach (List<Delegate> list in listeners.Values)
			{
				list.RemoveAll(d => d.Target == obj);
			}
		}

		public void Dispatch(object eventType)
		{
			Dispatch(eventType, null);
		}

		/// <summary>
		/// An exception in one listener is logged and does not keep the event from the others.
		/// </summary>
		public void Dispatch(object eventType, object data)
		{
			List<Delegate> list;
			if (eventType == null || !listeners.TryGetValue(eventType, out list) || list.Count == 0)
			{
				return;
			}

			AY_Event e = new AY_Event(eventType, data);
			foreach (Delegate d in list.ToArray())
			{
				try
				{
					AY_EventHandler eventHandler = d as AY_EventHandler;
					if (eventHandler != null)
					{
						eventHandler(e);
					}
					else
					{
						((AY_EmptyHandler)d)();
					}
				}
				catch (Exception ex)
				{
					Debug.LogError("AY_EventDispatcher " + eventType + ": " + ex);
				}
			}
		}

		private void Add(object eventType, Delegate handler)
		{
			if (eventType == null || handler == null)
			{
				return;
			}
			List<Delegate> list;
			if (!listeners.TryGetValue(eventType, out list))
			{
				list = new List<Delegate>();
				listeners[eventType] = list;
			}
			if (!list.Contains(handler))
			{
				list.Add(handler);
			}
		}

		private void Remove(object eventType, Delegate handler)
		{
			List<Delegate> list;
			if (eventType != null && listeners.TryGetValue(eventType, out list))
			{
				list.Remove(handler);
			}
		}

		private bool Has(object eventType, Delegate handler)
		{
			List<Delegate> list;
			return eventType != null && listeners.TryGetValue(eventType, out list) && list.Contains(handler);
		}
	}
}
