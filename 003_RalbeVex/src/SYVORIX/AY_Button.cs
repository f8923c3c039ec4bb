using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SYVORIX
{
    /// <summary>
    /// 按钮. A left click on an active button invokes onClick with the button itself, so one handler
    /// can tell buttons apart by name. The click is ignored while the button, or a CanvasGroup on it
    /// or above it, is not interactable (a view turns its group off while it opens or closes).
    /// </summary>
    public class AY_Button : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent<AY_Button>
        {
        }

        [SerializeField]
        private bool m_Interactable = true;

        /// <summary>
        /// Whether the view plays its button click sound for this button.
        /// </summary>
        [SerializeField]
        private bool m_PlayClickAudio = true;

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// True when a click would be taken: the button is interactable and no CanvasGroup on it or
        /// above it forbids interaction; a group that ignores parent groups hides the ones above.
        /// </summary>
        public bool Interactable
        {
            get
            {
                if (!m_Interactable)
                {
                    return false;
                }
                for (Transform t = transform; t != null; t = t.parent)
                {
                    bool stop = false;
                    foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                    {
                        if (!group.enabled)
                        {
                            continue;
                        }
                        if (!group.interactable || !group.blocksRaycasts)
                        {
                            return false;
                        }
                        if (group.ignoreParentGroups)
                        {
                            stop = true;
                        }
                    }
                    if (stop)
                    {
                        break;
                    }
                }
                return true;
            }
        }

        public bool playClickAudio
        {
            get { return m_PlayClickAudio; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || !Interactable)
            {
                return;
            }
            m_OnClick.Invoke(this);
        }
    }
}
