/*
 * Builds and indexes a hexagonal board of cells and maps moves between them. InitCellBox, run from
 * the context menu, destroys earlier cells and places one prefab per position from GetRelativePos.
 * It stores the buttons and their keys in two serialized parallel lists, and IndexCellBox later
 * turns those lists into the cellButtons dictionary that other code looks up by key. Keys have the
 * form column|index, both counted from 1, and GetNextPos works out neighbours by arithmetic on
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CellLayout : MonoBehaviour
{
    public static CellLayout instance;

    public GameObject prefab;

    /// <summary>
    /// The board has 2 * halfLenth + 1 columns, and the centre column holds that many cells.
    /// </summary>
    public int halfLenth = 2;
    public int spacingX = 20;
    public int spacingY = 20;

    public Dictionary<string, ToBeWipedBtnBehaviour> cellButtons;

    public const string POS_FORMAT = "{0}|{1}";

    public RectTransform centerPoint;

    [SerializeField]
    private List<ToBeWipedBtnBehaviour> buttonsList;
    [SerializeField]
    private List<string> buttonsPosList;

    private void Awake()
    {
        // InitCellBox also sets this when it is still null.
        instance = this;
    }

    [ContextMenu("生成六边形框")]
    public void InitCellBox()
    {
        ClearCellBox();
        if (instance == null)
        {
            instance = this;
        }
        Dictionary<string, Vector2> dicPos = GetRelativePos();
        buttonsList = new List<ToBeWipedBtnBehaviour>();
        buttonsPosList = new List<string>();
        foreach (KeyValuePair<string, Vector2> item in dicPos)
        {
            GameObject go = Instantiate(prefab);
            RectTransform rt = go.GetAddComponent<RectTransform>();
            rt.SetParent(transform, false);
            rt.anchoredPosition = item.Value;

            ToBeWipedBtnBehaviour t = go.GetComponent<ToBeWipedBtnBehaviour>();
            t.position = item.Key;
            if (t != null)
            {
                buttonsList.Add(t);
                buttonsPosList.Add(item.Key);
            }
        }
    }

    /// <summary>
    /// 整理字典索引表
    /// </summary>
    public void IndexCellBox()
    {
        cellButtons = new Dictionary<string, ToBeWipedBtnBehaviour>();
        // The two lists are matched by index, so they must have equal length, and a repeated key
        // makes Dictionary.Add throw. This must run before any cellButtons lookup, including
        // ShowCount.
        for (int i = 0; i < buttonsPosList.Count; i++)
        {
            cellButtons.Add(buttonsPosList[i], buttonsList[i]);
        }
    }   

    void ClearCellBox()
    {
        if (buttonsList != null)
        {
            for (int i = 0; i < buttonsList.Count; i++)
            {
                if (buttonsList[i] != null)
                {
                    // DestroyImmediate removes the old cells at once, also in edit mode.
                    DestroyImmediate(buttonsList[i].gameObject);
                }
            }
            buttonsList.Clear();
        }
    }

    [ContextMenu("输出六边形边框数量")]
    public void ShowCount()
    {
        Debug.Log(cellButtons.Count);
    }
    /// <summary>
    /// 获取所有cell相对于中心点的位置
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, Vector2> GetRelativePos()
    {
        // 全部列数
        int columnCount = 2 * halfLenth + 1;
        // y相对于中心点的位置
        float posY = (columnCount - 1) / 2 * spacingY;
        int column = 0;
        Dictionary<string, Vector2> dicRelativePos = new Dictionary<string, Vector2>();
        for (int i = -halfLenth; i <= halfLenth; i++)
        {
            column++;
            // 当前列的分叉数
            int indexInColumn = 0;
            // Example with halfLenth 2 and spacing 20: posY is 40, since the odd column count
            // makes the integer division exact. Columns i = -2 to 2 hold 3, 4, 5, 4 and 3 cells,
            // 19 in all. They start at y 20, 30, 40, 30 and 20, so neighbouring columns are offset
            // by half a step, and x is spacingX * i.
            int cellsInColumn = columnCount - Mathf.Abs(i);
            float currentY = posY - Mathf.Abs(i) / 2f * spacingY;
            for (int j = 1; j <= cellsInColumn; j++)
            {
                indexInColumn++;
                float currentX = spacingX * i;
                // 起始位置下面进行递增
                float currentY2 = currentY - (j - 1) * spacingY;
                // With halfLenth 2 the top cell of the leftmost column is 1|1 and the centre cell
                // is 3|3; centerPoint shifts every position.
                dicRelativePos.Add(string.Format(POS_FORMAT, column.ToString(), indexInColumn.ToString()), new Vector2(currentX, currentY2) + centerPoint.anchoredPosition);
            }
        }
        return dicRelativePos;
    }

    public string GetNextPos(MoveDirection direction, string currentPos)
    {
        // Expects a key in the column|index form; anything else fails in int.Parse or the
        // indexing.
        string[] s = currentPos.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
        int column = int.Parse(s[0]);
        int indexInColumn = int.Parse(s[1]);
        // With halfLenth 2 the centre is column 3. From 3|2, eLeftUp gives 2|1 and eLeftDown gives
        // 2|2, and from 4|1, eLeftDown gives 3|2. No bounds check is made, so a step past the edge
        // returns a key such as 0|1 that cellButtons does not hold.
        int centre = halfLenth + 1;
        switch (direction)
        {
            case MoveDirection.eUp:     // 向上
                indexInColumn -= 1;
               break;
            case MoveDirection.eDown:   // 向下
                indexInColumn += 1;
                break;
            // Left and right neighbours shift the in-column index because of the half-spacing
            // stagger: a step away from the centre column keeps the index going down and lowers it
            // going up, a step toward it keeps it going up and raises it going down.
            case MoveDirection.eLeftUp:    // 左上
                column -= 1;
                if (column < centre)
                    indexInColumn -= 1;
                break;
            case MoveDirection.eLeftDown: // 左下
                column -= 1;
                if (column >= centre)
                    indexInColumn += 1;
                break;
            case MoveDirection.eRightUp:     // 右上
                column += 1;
                if (column > centre)
                    indexInColumn -= 1;
                break;
            case MoveDirection.eRightDown:    //右下
                column += 1;
                if (column <= centre)
                    indexInColumn += 1;
                break;
            default:
                break;
        }
        return string.Format(POS_FORMAT, column, indexInColumn);
    }

}
