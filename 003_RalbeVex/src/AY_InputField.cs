/*
 * Extends the UI input field in two ways. Every value change strips surrogate code units from the
 * text, and selecting or deselecting raises the class's own events. On selection, onSelectDo
 * receives a keyboard height handed back through a callback.
 */
using System;
using System.Text.RegularExpressions;
using RalbeVex.Public;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AY_InputField : InputField
{
    bool changed = false;

    public SelectEvent onSelectDo = new SelectEvent();
    public UnityEvent onDeSelectDo = new UnityEvent();

    public class SelectEvent : UnityEvent<float> { }

    protected override void Start()
    {
        base.Start();
        this.onValueChanged.AddListener(OnChanged);
    }
    
    protected void OnChanged(string v)
    {
        
        changed = true;
        // \p{Cs} matches each UTF-16 surrogate half, so characters outside the Basic Multilingual
        // Plane, such as most emoji, are removed whole.
        this.text = Regex.Replace(this.text, @"\p{Cs}", string.Empty);
        this.UpdateLabel();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        // onSelectDo is raised inside this callback rather than directly in OnSelect.
        AY_RalbeVex.GetKeyboardHeight((keyboardHeight) =>
        {
            Debug.Log("callBack :" + keyboardHeight);
            onSelectDo.Invoke(keyboardHeight);
        }, 3.0f);
    }
    
    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);

        onDeSelectDo.Invoke();
    }
}
