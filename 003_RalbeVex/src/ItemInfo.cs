/*
 * Holds an item type and count, together with the sprite found for that type. The constructor and
 * Init fill the same three fields and look the sprite up in the shared SpriteDataMngr map. An
 * object built with the empty constructor stays unset until Init is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemInfo
{
    public string itemType;
    public int itemCount;
    public Sprite itemSp;

    public ItemInfo() { }

    public ItemInfo(string _itemType, int _itemCount)
    {
        itemType = _itemType;
        itemCount = _itemCount;
        itemSp = GetItemSp(_itemType);
    }

    public void Init(string _itemType, int _itemCount)
    {
        itemType = _itemType;
        itemCount = _itemCount;
        itemSp = GetItemSp(_itemType);
    }

    public override string ToString()
    {
        string msg = string.Format("itemType : {0}, itemCount : {1}", itemType, itemCount);
        return msg;
    }

    /// <summary>
    /// Returns null when no sprite is registered under the type, so itemSp may be null.
    /// </summary>
    private Sprite GetItemSp(string itemType)
    {
        Dictionary<string, Sprite> idSpMap = SpriteDataMngr.Instance.allSprites;
        if(idSpMap.ContainsKey(itemType))
        {
            return idSpMap[itemType];
        }
        return null;
    }
}
