// Stand-in for the Unity engine's UI: the event system, which keeps the selected object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        /// <summary>The event system in use; one is made on a new GameObject when the scene has none.</summary>
        public static EventSystem current
        {
            get
            {
                // Unity returns null here rather than creating an event system.
                if (s_Current == null)
                {
                    GameObject go = new GameObject("EventSystem");
                    s_Current = go.AddComponent<EventSystem>();
                }
                return s_Current;
            }
            set
            {
                s_Current = value;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (s_Current == null)
            {
                s_Current = this;
            }
        }

        protected override void OnDisable()
        {
            // Unity hands current to another enabled event system; this stub only clears the
            // field, so the next read of current makes a new one.
            if (ReferenceEquals(s_Current, this))
            {
                s_Current = null;
            }
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        /// <summary>Deselects the current object (OnDeselect) and selects the given one (OnSelect).</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected == m_CurrentSelected)
            {
                m_SelectionGuard = false;
                return;
            }
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }
    }
}
