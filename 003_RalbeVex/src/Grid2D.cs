/*
 * Divides a rectangle of the given size around centerAnchor into xCount by yCount cells and
 * returns cell centers and corners as offsets through MathUtils2D.AnchorConvert. Cells are
 * addressed by normalized anchors, so the center of cell (x, y) sits at (x+0.5)/xCount and
 * (y+0.5)/yCount of the rectangle.
 */
using UnityEngine;

/// <summary>
/// 二维网格，用来获取布局, 或描点边界。
/// </summary>
[System.Serializable]
public class Grid2D : MonoBehaviour {
    [SerializeField]
    private Vector2 _centerAnchor;
    public Vector2 centerAnchor
    {
        get { return _centerAnchor; }
        set { _centerAnchor = value; }
    }

    [SerializeField]
    private Vector2 _size;
    public Vector2 size
    {
        get { return _size; }
        set { _size = value; }
    }

    [SerializeField]
    private int _xCount = 1;
    public int xCount
    {
        get { return _xCount; }
        set { _xCount = value; }
    }
    /// <summary>
    /// One cell's width as a fraction of the whole. A count of 0 gives float infinity rather than
    /// an exception.
    /// </summary>
    private float xIntervalAnchor
    {
        get { return 1f / (float)_xCount; }
    }

    [SerializeField]
    private int _yCount = 1;
    public int yCount
    {
        get { return _yCount; }
        set { _yCount = value; }
    }
    private float yIntervalAnchor
    {
        get { return 1f / (float)_yCount; }
    }

    private Grid2D()
    {
    }

    /// <summary>
    /// A size of (300, 200) with 3 by 2 cells gives (100, 100).
    /// </summary>
    public Vector2 cellSize
    {
        get { return new Vector2(_size.x / (float)_xCount, _size.y / (float)_yCount); }
    }

    public Vector2 downleft
    {
        get { return GetCornerPosition(Position2D.DownLeft); }
    }
    public Vector2 downright
    {
        get { return GetCornerPosition(Position2D.DownRight); }
    }
    public Vector2 upleft
    {
        get { return GetCornerPosition(Position2D.UpLeft); }
    }
    public Vector2 upright
    {
        get { return GetCornerPosition(Position2D.UpRight); }
    }


    /// <summary>
    /// 设置总数
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void SetGrid2D(int x, int y)
    {
        // Changes only the counts; size and anchor keep their values, and the counts are not
        // checked.
        this._xCount = x;
        this._yCount = y;
    }

    /// <summary>
    /// 设置信息
    /// </summary>
    /// <param name="centerAnchor"></param>
    /// <param name="size"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void SetGrid2D(Vector2 centerAnchor, Vector2 size, int x, int y)
    {
        this._centerAnchor = centerAnchor;
        this._size = size;
        this._xCount = x;
        this._yCount = y;
    }

    /// <summary>
    /// 获取单元格的位置，相对centerAnchor点的距离。
    /// </summary>
    /// <param name="xID"></param>
    /// <param name="yID"></param>
    /// <returns></returns>
    public Vector2 GetCellPositon(int xID, int yID)
    {
        // Indices are not range-checked, so values outside 0 to count-1 give points outside the
        // rectangle.
        Vector2 anchor = GetCellAnchor(xID, yID);
        return MathUtils2D.AnchorConvert(this.size, this.centerAnchor, anchor);
    }
    public Vector2 GetCornerPosition(Position2D target)
    {
        return MathUtils2D.AnchorConvert(this.size, this.centerAnchor, target);
    }


    /// <summary>
    /// 获取单元格的锚点
    /// </summary>
    /// <param name="xID"></param>
    /// <param name="yID"></param>
    /// <returns></returns>
    private Vector2 GetCellAnchor(int xID, int yID)
    {
        // With xCount 4, xID 0 gives 0.125 and xID 3 gives 0.875.
        return new Vector2(xIntervalAnchor * (xID + 0.5f), yIntervalAnchor * (yID + 0.5f));
    }
}
