/*
 * Fills one chest reward row from an ItemInfo passed as object: its type as the title, its sprite
 * at native size, and its count. Any other argument leaves info null, and the first field access
 * throws.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestOpenItem : MonoBehaviour {
    public Text titleText;
    public Image iconImg;
    public Text countText;

    public void Init(object args)
    {
        ItemInfo info = args as ItemInfo;   
        titleText.text = info.itemType;
        iconImg.sprite = info.itemSp;
        iconImg.SetNativeSize();
        countText.text = info.itemCount.ToString();

    }
}
