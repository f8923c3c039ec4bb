/*
 * A LayoutElement tagged with a view type that passes itself to onClick when clicked, so one
 * shared handler can tell which element was hit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SYVORIX.UIFrame;

public class ExtendedLayoutElement : LayoutElement, IPointerClickHandler, IEventSystemHandler
{
	private MainMenuManager owner;

	[SerializeField]
	public AY_ViewType myType;

	public ExtendedLayoutElement.OnLayoutElementClickHandler onClick;

	public void OnPointerClick(PointerEventData eventData)
	{
		if (this.onClick != null)
		{
			this.onClick(this);
		}
	}

	public delegate void OnLayoutElementClickHandler(ExtendedLayoutElement target);
}
