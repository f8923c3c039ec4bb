/*
 * Forwards pointer enter, down and up on a star to three UnityEvents, passing this GameObject's
 * name, so one listener can tell the stars apart.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class RateStarTrigger : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Concrete subclass of UnityEvent&lt;string&gt;, so these events can be created and invoked
    /// with a name.
    /// </summary>
    public class StarTrigger : UnityEvent<string> { }

    public StarTrigger onEnter = new StarTrigger();
    public StarTrigger onDown = new StarTrigger();
    public StarTrigger onUp = new StarTrigger();

    public void OnPointerEnter(PointerEventData eventData)
    {
        onEnter.Invoke(this.name);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        onDown.Invoke(this.name);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        onUp.Invoke(this.name);
    }
}
