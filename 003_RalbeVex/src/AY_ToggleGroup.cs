/*
 * Coordinates a set of AY_Toggle components as single or multiple selection. Start subscribes to
 * each toggle's onClick and turns on only the toggle at m_SelectedIndex. Clicks are mapped back to
 * an index by game object name. ChangedSelected applies the new selection, can mark the previous
 * index as past, and raises onValueChanged with indices.
 */
using UnityEngine;
using UnityEngine.Events;

public class AY_ToggleGroup : MonoBehaviour
{
    [SerializeField]
    private bool m_allowMultiSelection;
    [SerializeField]
    private bool m_isShowPastState;
    [SerializeField]
    private bool m_isPlayAudio;
    
    public bool isPlayAudio
    {
        get { return m_isPlayAudio; }
        set { m_isPlayAudio = value; }
    }
    
    public AY_Toggle [] m_Toggles = new AY_Toggle[0];

    [SerializeField]
    private int m_SelectedIndex = -1;
    
    [SerializeField]
    private bool m_allowCancelSelection = true;

    public ChangedValueEvent onValueChanged = new ChangedValueEvent();

    void Start()
    {
        for (var i = 0; i < m_Toggles.Length; i++)
        {
            m_Toggles[i].onClick.AddListener(OnToggleClick);
            // Only the toggle at the stored index starts on; the default of -1 leaves every toggle
            // off.
            if (i == m_SelectedIndex)
            {
                m_Toggles[i].isOn = true;
            }
            else
            {
                m_Toggles[i].isOn = false;
            }
        }
    }

    /// <summary>
    /// Returns the first toggle whose name matches, or -1 if none does; with duplicate names the
    /// lowest index wins.
    /// </summary>
    int GetToggleIndex(string name)
    {
        var index = -1;
        for (var i = 0; i < m_Toggles.Length; i++)
        {
            if (m_Toggles[i].name == name)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    void ChangedSelected(int newIdx)
    {
        if (m_isPlayAudio)
        {
            AudioHelper.PlaySound("OnButtonClick");
        }
        // In single selection every toggle is switched off first, each raising its own
        // onValueChanged if it was on, before the new one is turned on. An index of -1 leaves all
        // toggles off.
        if (!m_allowMultiSelection)
        {
            for (var i = 0; i < m_Toggles.Length; i++)
            {
                m_Toggles[i].isOn = false;
            }
        }
        
        if (newIdx > -1)
        {
            m_Toggles[newIdx].isOn = true;
        }
        
        m_SelectedIndex = newIdx;

        // With past looks enabled, picking index 3 marks index 2 as past and raises onValueChanged
        // with 2 first, then with 3.
        if (newIdx > 0 && m_isShowPastState)
        {
            m_Toggles[newIdx - 1].isPast = true;
            onValueChanged.Invoke(newIdx - 1);
        }
        onValueChanged.Invoke(newIdx);
    }

    void OnToggleClick(string name)
    {
        var idx = GetToggleIndex(name);
        // Clicking the toggle already selected clears the selection when cancel is allowed;
        // otherwise the toggle stays on. In multi selection a click that turned another toggle
        // off leaves it off and the selection as it is.
        if (idx != m_SelectedIndex)
        {
            if (!m_allowMultiSelection || m_Toggles[idx].isOn)
            {
                ChangedSelected(idx);
            }
        }
        else if (m_allowCancelSelection)
        {
            ChangedSelected(-1);
        }
        else
        {
            m_Toggles[idx].isOn = true;
        }
    }

    public int SelectedIndex
    {
        set
        {
            // Assigning the current index does nothing; assigning -1 clears the selection through
            // the same path a click uses.
            if (m_SelectedIndex != value)
            {
                ChangedSelected(value);
            }
        }
        get { return m_SelectedIndex; }
    }

    public int ItemCount { get { return m_Toggles.Length; } }

    public class ChangedValueEvent : UnityEvent<int> { }
}
