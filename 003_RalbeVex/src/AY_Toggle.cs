/*
 * A selectable toggle with three looks (normal, on and past), each made of a child object, a label
 * color and a graphic. Showing a look switches the visible object, the label color and
 * targetGraphic to that look's entry. Left clicks and submits both go through InternalToggle,
 * which flips isOn; the isOn setter redraws through CommitState and raises onValueChanged. The
 * isPast setter redraws through PastState and raises the same event. onClick carries the game
 * object's name, which AY_ToggleGroup uses to find the toggle.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class AY_Toggle : Selectable, IPointerClickHandler, ISubmitHandler
{
    [SerializeField]
    private StateEntity m_normalState;

    public StateEntity NormalState
    {
        get { return m_normalState; }
    }

    /// <summary>
    /// The default on and past looks have no object or graphic and a grey label color of (0.3, 0.3,
    /// 0.3).
    /// </summary>
    [SerializeField]
    private StateEntity m_isOnState = new StateEntity(null, new Color(0.3f, 0.3f, 0.3f), null);

    [SerializeField]
    private StateEntity m_isPastState = new StateEntity(null, new Color(0.3f, 0.3f, 0.3f), null);

    public StateEntity IsOnState
    {
        get { return m_isOnState; }
    }
    
    [SerializeField]
    private Text m_labelText;

    [SerializeField]
    private bool m_isOn;
    
    [SerializeField]
    private bool m_isPast;

    [SerializeField]
    private string m_label = "Button";
    
    /// <summary>
    /// 是否能自动取消选中状态
    /// </summary>
    [SerializeField]
    private bool m_AllowDeselect = true;
    [SerializeField]
    private bool m_ChangeValueOnDown = true;
    /// <summary>
    /// 是否开启点击的音效
    /// </summary>
    [SerializeField]
    private bool m_PlayClickAudio = false;
    
    /// <summary>
    /// 点击Toggle后执行的方法。
    /// </summary>
    [SerializeField]
    public ToggleClickedEvent onClick = new ToggleClickedEvent();

    [SerializeField]
    public ToggleEvent onValueChanged = new ToggleEvent();

    protected override void Start()
    {
        base.Start();

        // Start shows the normal look and hides the past look even when m_isPast was serialized as
        // true; CommitState then applies the serialized m_isOn.
        if (m_isPastState.gameObject != null)
        {
            m_isPastState.gameObject.SetActive(false);
        }

        if (m_isOnState.gameObject != null)
        {
            m_isOnState.gameObject.SetActive(false);
        }

        if (m_normalState.gameObject != null)
        {
            m_normalState.gameObject.SetActive(true);
        }

        if (m_labelText != null)
        {
            m_labelText.color = m_normalState.textColor;
        }

        // Selectable tints targetGraphic for highlight and press transitions, so it has to follow
        // whichever look is visible.
        this.targetGraphic = m_normalState.graphic;

        CommitState();
    }

    /// <summary>
    /// Hides all three looks but leaves m_isOn, m_isPast, the label color and targetGraphic
    /// unchanged; the next CommitState or PastState shows a look again.
    /// </summary>
    public void SetDisableState()
    {
        if (m_isPastState.gameObject != null)
        {
            m_isPastState.gameObject.SetActive(false);
        }

        if (m_isOnState.gameObject != null)
        {
            m_isOnState.gameObject.SetActive(false);
        }

        if (m_normalState.gameObject != null)
        {
            m_normalState.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 内部的Toggle方式，不关闭的Toggle，在后续点击中值不会变化。
    /// </summary>
    private void InternalToggle()
    {
        if (!this.IsActive() || !IsInteractable())
        {
            return;
        }
        // This equals m_AllowDeselect || !isOn: with deselect turned off, clicking a toggle that
        // is already on plays no sound and raises no onClick.
        if (m_AllowDeselect || (!m_AllowDeselect && (!isOn)))
        {
            isOn = !isOn;
            if (m_PlayClickAudio)
            {
                AudioHelper.PlaySound("OnButtonClick");
            }
            // Because the name is the only argument, listeners that look toggles up by name need
            // each toggle's game object to have a distinct name.
            onClick.Invoke(gameObject.name);
        }
    }

    /// <summary>
    /// 鼠标点击后的反馈。
    /// </summary>
    /// <param name="eventData"></param>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // Only the left button toggles; OnSubmit has no button check, and both paths rely on
        // InternalToggle to repeat the active and interactable test.
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        if (!IsInteractable())
            return;
        InternalToggle();
    }

    /// <summary>
    /// 按键后的反馈
    /// </summary>
    /// <param name="eventData"></param>
    public virtual void OnSubmit(BaseEventData eventData)
    {
        InternalToggle();
    }

    /// <summary>
    /// 按键上的文字发生变化时，内部识别修改
    /// </summary>
    public string label
    {
        set
        {
            // m_labelText is written only when the value differs, so assigning the same label does
            // not resync a label text changed elsewhere.
            if (m_label != value)
            {
                m_label = value;
                if (m_labelText != null)
                {
                    m_labelText.text = m_label;
                }
            }
        }
        get { return m_label; }
    }

    /// <summary>
    /// 内部使用方法，值发生变化后，执行相应的变化和接口函数
    /// </summary>
    public void CommitState()
    {
        // Shows either the on or the normal look; the on look also hides the past look, while
        // the normal look leaves a visible past object on screen.
        if (m_isOn)
        {
            if (m_isPastState.gameObject != null)
            {
                m_isPastState.gameObject.SetActive(false);
            }

            if (m_isOnState.gameObject != null)
            {
                m_isOnState.gameObject.SetActive(true);
            }

            if (m_normalState.gameObject != null)
            {
                m_normalState.gameObject.SetActive(false);
            }

            if (m_labelText != null)
            {
                m_labelText.color = m_isOnState.textColor;
            }

            this.targetGraphic = m_isOnState.graphic;
        }
        else
        {
            if (m_isOnState.gameObject != null)
            {
                m_isOnState.gameObject.SetActive(false);
            }

            if (m_normalState.gameObject != null)
            {
                m_normalState.gameObject.SetActive(true);
            }

            if (m_labelText != null)
            {
                m_labelText.color = m_normalState.textColor;
            }

            this.targetGraphic = m_normalState.graphic;
        }
    }

    /// <summary>
    /// Acts only when isPast is true. Clearing isPast changes no visible object, so the past look
    /// stays shown until CommitState runs with isOn true.
    /// </summary>
    private void PastState()
    {
        if (isPast)
        {
            if (m_isPastState.gameObject != null)
            {
                m_isPastState.gameObject.SetActive(true);
            }

            if (m_isOnState.gameObject != null)
            {
                m_isOnState.gameObject.SetActive(false);
            }

            if (m_normalState.gameObject != null)
            {
                m_normalState.gameObject.SetActive(false);
            }

            if (m_labelText != null)
            {
                m_labelText.color = m_isPastState.textColor;
            }

            this.targetGraphic = m_isPastState.graphic;
        }
    }

    /// <summary>
    /// 当前开关状态，为TRUE是开。
    /// </summary>
    public bool isOn
    {
        set
        {
            if (m_isOn != value)
            {
                // m_isOn is stored before CommitState because CommitState reads the field.
                // Assigning an unchanged value neither redraws nor raises the event.
                m_isOn = value;
                CommitState();
                onValueChanged.Invoke(value);
            }
        }
        get { return m_isOn; }
    }
    
    public bool isPast
    {
        set
        {
            if (m_isPast != value)
            {
                m_isPast = value;
                PastState();
                // This is the same event isOn raises, so a listener receives the past flag too and
                // cannot tell the two changes apart.
                onValueChanged.Invoke(value);
            }
        }
        get { return m_isPast; }
    }

    [Serializable]
    public class StateEntity
    {
        public GameObject gameObject;
        public Color textColor;
        public Graphic graphic;

        /// <summary>
        /// The default textColor, new Color(), is transparent black (0, 0, 0, 0).
        /// </summary>
        public StateEntity(GameObject go = null, Color textColor = new Color(), Graphic graphic = null)
        {
            this.gameObject = go;
            this.textColor = textColor;
            this.graphic = graphic;
        }
    }

    /// <summary>
    /// A named serializable subclass is needed for Unity to show a generic UnityEvent in the
    /// inspector; the same holds for ToggleClickedEvent.
    /// </summary>
    [Serializable]
    public class ToggleEvent : UnityEvent<bool>
    {
    }

    [Serializable]
    public class ToggleClickedEvent : UnityEvent<string>
    {
    }
}
