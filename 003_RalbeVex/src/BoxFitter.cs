/*
 * Whenever this rect's size changes, including in edit mode, sets the target's offsetMin so its
 * bottom sits a fraction of this rect's height up. A height of 800 with ratio 0.1 gives (0, 80),
 * and the left offset is set to 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class BoxFitter : MonoBehaviour
{
    [SerializeField] private RectTransform m_TargetTransform;
    [SerializeField] private float m_BottomRatio = 0.1f;

    private void SetBottom()
    {
        if (m_TargetTransform == null) { return; }
        Vector2 Pareantsize = (this.transform as RectTransform).rect.size;
        m_TargetTransform.offsetMin = new Vector2(0, Pareantsize.y * m_BottomRatio);
    }

    private void OnRectTransformDimensionsChange()
    {
        SetBottom();
    }
}
