using UnityEngine;

/// <summary>
/// Converts anchors (0..1 across a rect) to positions relative to another anchor of the rect.
/// </summary>
public static class MathUtils2D
{
    /// <summary>
    /// The position of anchor in a rect of the given size, as an offset from centerAnchor.
    /// </summary>
    public static Vector2 AnchorConvert(Vector2 size, Vector2 centerAnchor, Vector2 anchor)
    {
        return Vector2.Scale(anchor - centerAnchor, size);
    }

    public static Vector2 AnchorConvert(Vector2 size, Vector2 centerAnchor, Position2D corner)
    {
        Vector2 anchor;
        switch (corner)
        {
            case Position2D.DownRight:
                anchor = new Vector2(1f, 0f);
                break;
            case Position2D.UpLeft:
                anchor = new Vector2(0f, 1f);
                break;
            case Position2D.UpRight:
                anchor = new Vector2(1f, 1f);
                break;
            default:
                anchor = Vector2.zero;
                break;
        }
        return AnchorConvert(size, centerAnchor, anchor);
    }
}
