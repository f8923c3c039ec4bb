/*
 * Gives m_Target a pressed look. On pointer down, depending on m_Type, it scales the target, swaps
 * its sprite and shifts its children down, recolors its Image, or shows it. On pointer up it
 * undoes the same change. isPress ties the two calls together, so the undo runs only after a press
 * effect was applied. An AY_Button on this object blocks new presses while it is not Interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SYVORIX;

public class ButtonEffect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public enum ButtonEffectType
	{
		Scale,
		ChangePic,
		ChangeColor,
		SetSprState,
	}


	[SerializeField] GameObject m_Target;
	[SerializeField] float m_ScaleSize=1f;
	[SerializeField] Sprite m_normalSprite;
	[SerializeField] Sprite m_pressSprite;
	/// <summary>
	/// Children move down by this amount on press and back up by the same amount on release, so
	/// positions return exactly only when each down is matched by one up.
	/// </summary>
	[SerializeField] int m_moveDistance;
	[SerializeField] ButtonEffectType m_Type;
	[SerializeField] Color m_NormalCor=Color.white;
	[SerializeField] Color m_PressCor= Color.white;

	/// <summary>
	/// Set only when a press effect was applied; a release without one changes nothing.
	/// </summary>
	bool isPress;


    private bool IsInteractable()
    {
        bool result = false;
        // The AY_Button is looked up on every call. Without one, the button always counts as
        // interactable.
        AY_Button btn = this.gameObject.GetComponent<AY_Button>();
        if (btn != null)
        {
            result = btn.Interactable;
        }
        else
        {
            result = true;
        }

        return result;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!IsInteractable())
        {
            return;
        }
		if (m_Target!=null)
        {
			if (m_Type==ButtonEffectType.Scale)
            {
				m_Target.transform.localScale = Vector3.one * m_ScaleSize;
			}
			else if(m_Type== ButtonEffectType.ChangePic)
            {
				var img = m_Target.transform.GetComponent<Image>();
				if (img!=null)
				{
					img.sprite = m_pressSprite;
				}
				for (int i = 0; i < m_Target.transform.childCount; i++)
				{
					Transform child = m_Target.transform.GetChild(i);
					child.localPosition = new Vector2(child.localPosition.x, child.localPosition.y-m_moveDistance);
				}
			}
			else if (m_Type==ButtonEffectType.ChangeColor)
			{
				// Expects an Image on m_Target.
				m_Target.GetComponent<Image>().color = m_PressCor;
			}else if (m_Type == ButtonEffectType.SetSprState)
            {
				m_Target.SetActive(true);
			}
			isPress = true;
		}
	}
	public void OnPointerUp(PointerEventData eventData)
    {
        if (!IsInteractable() && !isPress)
        {
            return;
        }
		// If the button turns non-interactable between down and up, the pressed look still goes.
		if (m_Target != null &&isPress)
		{
			if (m_Type == ButtonEffectType.Scale)
			{
				m_Target.transform.localScale = Vector3.one;
			}
			else if (m_Type == ButtonEffectType.ChangePic)
			{
				var img = m_Target.transform.GetComponent<Image>();
				if (img != null)
				{
					img.sprite = m_normalSprite;
				}
				for (int i = 0; i < m_Target.transform.childCount; i++)
				{
					Transform child = m_Target.transform.GetChild(i);
					child.localPosition = new Vector2(child.localPosition.x, child.localPosition.y+ m_moveDistance);
				}
			}
			else if (m_Type == ButtonEffectType.ChangeColor)
			{
				m_Target.GetComponent<Image>().color = m_NormalCor;
			}
			else if (m_Type == ButtonEffectType.SetSprState)
			{
				m_Target.SetActive(false);
			}
			isPress = false;
		}
	}

}
