/*
 * Shows one shop reward taken from the ItemInfo stored under "itemInfo" in a Hashtable: its
 * sprite, its count and, when a title label is assigned, a display name chosen from the item type.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class ShopItemView : MonoBehaviour {
    public Image icon;
    public TextMeshProUGUI itemCount;
    public TextMeshProUGUI titleText;
    public GameObject openParticle;
    public void Init(object args)
    {
        Hashtable argv = args as Hashtable;
        ItemInfo itemInfo = argv["itemInfo"] as ItemInfo;
        icon.sprite = itemInfo.itemSp;
        // N0 adds group separators and drops decimals, so 1500 becomes "+ 1,500" under an English
        // culture.
        itemCount.text = string.Format("+ {0:N0}",itemInfo.itemCount);
        if (titleText!=null)
        {
            titleText.text = GetItemTitle(itemInfo.itemType);
        }
    }
    string GetItemTitle(string itemType)
    {
        // Item types that match none of the branches below keep this empty title.
        string title = string.Empty;
        if (itemType == "booster_bomb")
        {
            title = "Bomb";
        }
        else if (itemType == "item_coin")
        {
            title = "Coin";
        }
        else if (itemType == "booster_shuffle")
        {
            title = "Shuffle";
        }
        else if (itemType == "booster_wand")
        {
            title = "Wand";
        }
        else if (itemType == "booster_power")
        {
            title = "Magic Letter";
        }
        return title;
    }
    public void PlayParticle()
    {
        // Only turns the particle object on; nothing here turns it off again.
        openParticle.SetActive(true);
    }
}
