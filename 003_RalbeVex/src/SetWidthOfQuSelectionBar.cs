using UnityEngine;

/// <summary>
/// Makes an answer's selection bar, its touch area, as wide as the answer row it sits in.
/// </summary>
public class SetWidthOfQuSelectionBar : MonoBehaviour
{
    public RectTransform selectionBar;

    public void SetSelectionBarWidth()
    {
        RectTransform row = transform as RectTransform;
        selectionBar.sizeDelta = new Vector2(row.rect.width, selectionBar.sizeDelta.y);
    }
}
