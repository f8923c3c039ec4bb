// Stand-in for the Unity engine's UI: the data handed to event handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>A pointer (mouse or touch) event; the sender fills in what it knows.</summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            button = InputButton.Left;
            hovered = new List<GameObject>();
        }

        public InputButton button { get; set; }

        /// <summary>Movement of the pointer since the last event.</summary>
        public Vector2 delta { get; set; }

        /// <summary>The objects under the pointer, nearest first.</summary>
        public List<GameObject> hovered;
    }
}
