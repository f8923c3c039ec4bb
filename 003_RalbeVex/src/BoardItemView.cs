/*
 * Grid cell view that holds its own nested AY_GridView and reports a fixed-width size to Unity's
 * layout system through ILayoutElement. OnCommitData shows the item caption in numText and flags a
 * remeasure. The min and preferred width and height getters then go through GetMeasuredSize, which
 * runs MeasureSize once per flag and caches the result. SetDirty queues a layout rebuild so the
 * new size is picked up on the next layout pass.
 */
using UnityEngine;
using UnityEngine.UI;
using SYVORIX.AY_GridView;

public class BoardItemView : AY_GridItemViewBase, ILayoutElement,ILayoutIgnorer {
 
    [SerializeField]
    AY_GridView m_GridView;
    public AY_GridView gridView {  get { return m_GridView; } }
    public Text numText;
    /// <summary>
    /// Counts MeasureSize calls on this instance, not the item's position in the grid.
    /// </summary>
    int index = 0;
    void Start()
    {
        m_GridView.Init();
        m_GridView.autoItemEnterAnim = false;
       
        SetDirty();
        m_GridView.onItemPointerClick.AddListener(OnGridItemClick);
    }
    public override Vector2 MeasureSize(GridItem item)
    {
        index++;
        int height = 0;
        // Calls 1 to 3 return 960x300, and the fourth and every later call return 960x100.
        if (index > 3)
        {
            height = 100;
        }
        else
        {
            height = 300;
        }
        return new Vector2(960, height);
    }
    protected override void OnCommitData(GridItem item)
    {       
        base.OnCommitData(item);
        numText.text = item.caption;
        requestRemeasure = true;
        SetDirty();
    }
    private void OnGridItemClick(GridItem item)
    {
    }
    private bool _ignoreLayout = false;
    /// <summary>
    /// Starts true so the first layout query measures before any data has been committed.
    /// </summary>
    private bool requestRemeasure = true;
    private Vector2 _measuredSize = Vector2.zero;

    public Vector2 GetMeasuredSize()
    {
        if (requestRemeasure)
        {
            _measuredSize = MeasureSize(data);
            requestRemeasure = false;
        }
        return _measuredSize;
    }
    private void SetDirty()
    {
        if (this.enabled && isActiveAndEnabled && gameObject.activeInHierarchy)
            LayoutRebuilder.MarkLayoutForRebuild(this.transform as RectTransform);
    }
    public virtual bool ignoreLayout
    {
        get { return _ignoreLayout; }
        set
        {
            if (_ignoreLayout != value)
            {
                _ignoreLayout = value;
                SetDirty();
            }
        }
    }

    public void CalculateLayoutInputHorizontal()
    {
    }

    public void CalculateLayoutInputVertical()
    {
    }

    /// <summary>
    /// -1 leaves flexible size unset, so layout groups give this element no extra space.
    /// </summary>
    public float flexibleHeight
    {
        get { return -1f; }
    }

    public float flexibleWidth
    {
        get { return -1f; }
    }

    /// <summary>
    /// Priority 1 lets these sizes override priority-0 elements such as Image or Text on the same
    /// object.
    /// </summary>
    public int layoutPriority
    {
        get { return 1; }
    }

    public float minHeight
    {
        get { return GetMeasuredSize().y; }
    }

    public float minWidth
    {
        get { return GetMeasuredSize().x; }
    }

    public float preferredHeight
    {
        get { return minHeight; }
    }

    public float preferredWidth
    {
        get { return minWidth; }
    }

}
