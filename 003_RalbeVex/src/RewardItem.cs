/*
 * Shows one reward's sprite and count; a count of 5 shows "+ 5". Init needs a non-null ItemInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RewardItem : MonoBehaviour {
    public Image itemImg;
    public TextMeshProUGUI itemCount;

    private ItemInfo itemInfo;

    public void Init(ItemInfo infoItem)
    {
        this.itemInfo = infoItem;
        this.itemImg.sprite = this.itemInfo.itemSp;
        this.itemCount.text = string.Format("+ {0}", this.itemInfo.itemCount);
    }
}
