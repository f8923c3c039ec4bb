/*
 * Grid cell that shows the item caption and copies the item's interactable flag. ChangeItem swaps
 * the cell's visible content for a "ComingSoon" object built from m_lastItemPrefab.
 */
using UnityEngine.UI;
using RalbeVex.Utils;
using SYVORIX.AY_GridView;

public class PackItemView : AY_GridItemViewBase {
    public Text ItemIndex; 
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_lastItemPrefab;
    protected override void OnCommitData(GridItem item)
    {
        base.OnCommitData(item);
        ItemIndex.text = item.caption;
        interactable = item.interactable;
    }
    private void ChangeItem()
    {
        // Requires at least one child, and every child of that first child except one named
        // GridView is hidden.
        UnityEngine.Transform firstChild = transform.GetChild(0);                                            
        for (int i = 0; i < firstChild.childCount; i++)                
        {
            UnityEngine.Transform Child = firstChild.GetChild(i);
            if (Child.name !="GridView")
            {
                Child.gameObject.SetActive(false);
            } 
        }
        UnityEngine.GameObject lastItem = UnityEngine.GameObject.Instantiate(m_lastItemPrefab);
        lastItem.name = "ComingSoon";
        AY_GameObjectUtils.SetParentAndAlign(lastItem, firstChild.gameObject);
        // Moved to the first sibling slot so it comes first in draw and layout order.
        lastItem.transform.SetSiblingIndex(0);
    } 
}
