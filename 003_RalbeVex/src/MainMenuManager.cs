/*
 * Tracks which of the serialized menu elements is selected. Init stores the instance and
 * subscribes to each element's click. Clicking a different element calls ReLayout, and the
 * CurrentSelectedElement setter then stores the element and reports the change. A lookup by view
 * type backs the select, show and hide helpers, which act only when an element of that type
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;
using SYVORIX.UIFrame;

public class MainMenuManager : MonoBehaviour
{
    private ExtendedLayoutElement[] Elements
    {
        get { return myElements; }
    }
    [SerializeField]
    private ExtendedLayoutElement[] myElements;

    private ExtendedLayoutElement currentSelectedElement;
    /// <summary>
    /// The setter calls OnSelectedChanged only when the value differs, so clicking the selected
    /// element again changes nothing.
    /// </summary>
    public ExtendedLayoutElement CurrentSelectedElement
    {
        get { return currentSelectedElement; }
        set {
            if(currentSelectedElement != value)
            {
                currentSelectedElement = value;
                OnSelectedChanged(value);
            }
        }
    }

    public MainMenuManager intance;

    public void Init()
    {
        intance = this;
        RegisterEventForChildren();
    }

    private void OnElementClick(ExtendedLayoutElement selected)
    {
        if (selected != currentSelectedElement)
        {
            ReLayout();
        }
        CurrentSelectedElement = selected;
    }

    private void RegisterEventForChildren()
    {
        for (int i = 0; i < myElements.Length; i++)
        {
            myElements[i].onClick += OnElementClick;
        }
    }

    /// <summary>
    /// Removes the handlers that RegisterEventForChildren added, one per element.
    /// </summary>
    private void UnRegisterEventForChildren()
    {
        for (int i = 0; i < myElements.Length; i++)
        {
            myElements[i].onClick -= OnElementClick;
        }
    }

    private void ReLayout()
    {
        Debug.Log("relayout");
    }

    private void OnSelectedChanged(ExtendedLayoutElement target)
    {
        Debug.Log("selected changed to :" + target.myType);
    }

    /// <summary>
    /// Reads currentSelectedElement, so an element must already be selected. It writes the field
    /// directly, so OnSelectedChanged does not run.
    /// </summary>
    private void SelectAMenu(AY_ViewType type)
    {
        if (currentSelectedElement.myType != type)
        {
            ExtendedLayoutElement target = GetElementByType(type);
            if (target != null)
            {
                currentSelectedElement = GetElementByType(type);
            }
        }
    }

    /// <summary>
    /// Returns the first element of that type, or null if there is none.
    /// </summary>
    private ExtendedLayoutElement GetElementByType(AY_ViewType type)
    {
        for (int i = 0; i < myElements.Length; i++)
        {
            if (type == myElements[i].myType)
            {
                return myElements[i];
            }
        }
        return null;
    }

    private void ShowAnElements(AY_ViewType target)
    {
        ExtendedLayoutElement ele = GetElementByType(target);
        if (ele != null)
        {
            ele.gameObject.SetActive(true);
            ReLayout();
        }
    }

    private void HideAnElements(AY_ViewType type)
    {
        ExtendedLayoutElement ele = GetElementByType(type);
        if (ele != null)
        {
            ele.gameObject.SetActive(false);
            ReLayout();
        }
    }
}
