// Stand-in for the Unity engine's UI: delivers an event to the components of a GameObject that handle it.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler =
            (h, e) => h.OnPointerEnter((PointerEventData)e);

        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler =
            (h, e) => h.OnPointerExit((PointerEventData)e);

        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler =
            (h, e) => h.OnPointerDown((PointerEventData)e);

        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler =
            (h, e) => h.OnPointerUp((PointerEventData)e);

        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler =
            (h, e) => h.OnPointerClick((PointerEventData)e);

        public static readonly EventFunction<IInitializePotentialDragHandler> initializePotentialDrag =
            (h, e) => h.OnInitializePotentialDrag((PointerEventData)e);

        public static readonly EventFunction<IBeginDragHandler> beginDragHandler =
            (h, e) => h.OnBeginDrag((PointerEventData)e);

        public static readonly EventFunction<IDragHandler> dragHandler =
            (h, e) => h.OnDrag((PointerEventData)e);

        public static readonly EventFunction<IDropHandler> dropHandler =
            (h, e) => h.OnDrop((PointerEventData)e);

        public static readonly EventFunction<ISelectHandler> selectHandler =
            (h, e) => h.OnSelect(e);

        public static readonly EventFunction<IDeselectHandler> deselectHandler =
            (h, e) => h.OnDeselect(e);

        public static readonly EventFunction<ISubmitHandler> submitHandler =
            (h, e) => h.OnSubmit(e);

        /// <summary>
        /// Calls functor on every component of target that implements T and, if it is a behaviour, is
        /// enabled; nothing happens when target is missing or inactive. Returns whether any component
        /// received the event.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            foreach (T handler in handlers)
            {
                // A handler that throws is logged, as Unity does, and the others still run.
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception ex)
                {
                    PlayerLoop.LogException(ex);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>
        /// Sends the event to root, or else to the nearest parent that handles it. Returns the object
        /// that received it, or null.
        /// </summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction)
            where T : IEventSystemHandler
        {
            GameObject handlerObject = GetEventHandler<T>(root);
            if (handlerObject == null)
            {
                return null;
            }
            Execute(handlerObject, eventData, callbackFunction);
            return handlerObject;
        }

        /// <summary>The object itself or its nearest parent that has a component able to receive T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            if (root == null)
            {
                return null;
            }
            for (Transform t = root.transform; t != null; t = t.parent)
            {
                if (GetHandlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T))
                {
                    continue;
                }
                Behaviour b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled)
                {
                    continue;
                }
                handlers.Add((T)(object)c);
            }
            return handlers;
        }
    }
}
