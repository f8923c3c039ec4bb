/*
 * Nudges this object sideways while it is dragged and snaps its x back to 0 on drop. Each drag
 * event moves it one fixed step in the direction of the pointer's horizontal motion, and small
 * moves are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MainViewContainer : MonoBehaviour,IDragHandler,IBeginDragHandler,IDropHandler {
    public float maxDragSpeed = 10f;
    public float speed = 0.05f;
    private float dragDis;
    public bool isDraging = false;

    public void OnDrag(PointerEventData eventData)
    {
        // Acts only when the first hovered object shares this object's name; with nothing hovered
        // it does nothing.
        if (eventData.hovered.Count > 0 && eventData.hovered[0].name == this.name)
        {
            if (eventData.delta.x != 0f)
            {
                // Only moves of more than 3 units count. The step is the sign of delta.x times
                // speed, so a delta.x of -7 moves x by -0.05.
                if (Mathf.Abs(eventData.delta.x) > 3f)
                {
                    transform.position += new Vector3(eventData.delta.x / Mathf.Abs(eventData.delta.x) * speed, 0f, 0f);
                }
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Debug.Log("begin drag");
    }

    public void OnDrop(PointerEventData eventData)
    {
        OnFinishDrag();
    }

    /// <summary>
    /// Keeps y and z and sets only x to 0.
    /// </summary>
    private void OnFinishDrag()
    {
        Debug.Log("end drag");
        dragDis = 0f;
        transform.position = new Vector3(0f, transform.position.y, transform.position.z);
    }
}
