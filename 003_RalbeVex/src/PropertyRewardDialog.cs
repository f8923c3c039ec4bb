/*
 * Announces a newly unlocked prop and grants it as soon as the dialog opens. OnLoad reads the
 * ItemInfo from a Hashtable argument and shows it with a matching title and icon height. It then
 * marks that item type's unlock reward as claimed and adds the items to the player's goods.
 * Pressing claim only closes the dialog.
 */
using UnityEngine;
using System.Collections;
using SYVORIX.UIFrame;
using TMPro;
using RalbeVex.Public;

public class PropertyRewardDialog : AY_DialogView
{
    public RewardItem dailyItem;
    public TextMeshProUGUI titleText;
    private ItemInfo itemInfo;
    public Transform m_Icon;

    public override void OnLoad (object args)
    {
        base.OnLoad (args);
        
            // args must be a Hashtable holding an ItemInfo under itemInfo. This call sets the
            // itemInfo field that the next two lines use.
            InitDailyItem(args);


        
        // The reward is marked claimed and granted when the dialog opens, not when the claim
        // button is pressed.
        PersistentConfigData.SetItemTypeRewardClaimed(itemInfo.itemType);
        GoodsManager.IncreaseGoods(itemInfo.itemType, itemInfo.itemCount,105,true);
        
    }

    void OnBtnClaimClick ()
    {
        OnBtnCloseDialogClick ();
    }

    private void InitDailyItem (object args)
    {
        System.Collections.Hashtable argsTable = args as System.Collections.Hashtable;
        string info = argsTable ["info"] as string;
        itemInfo = argsTable ["itemInfo"] as ItemInfo;
            
        dailyItem.Init (itemInfo);
        SetTMPText (titleText, GetInfo(itemInfo.itemType));
        
        SetIconPos(itemInfo.itemType);
    }

    private string GetInfo(string itemType)
    {
        string desc = string.Empty;
        // Any type other than the four listed leaves desc empty, so the title reads just "
        // unlocked!".
        string info = "{0} unlocked!";
        if(itemType == GameConst.ITEM_PROP_BOMB)
        {
            desc = "Bomb";
        }
        else if(itemType == GameConst.ITEM_PROP_UNIVERSAL_LETTER)
        {
            desc = "Magic Letter";
        }
        else if(itemType == GameConst.ITEM_PROP_SHUFFLE)
        {
            desc = "Shuffle";
        }
        else if(itemType == GameConst.ITEM_PROP_MAGIC)
        {
            desc = "Wand";
        }
        
        return string.Format(info,desc);
    }

    private void SetIconPos(string itemType)
    {
        // Bomb and Magic Letter icons sit at local y 40, and Shuffle and Wand at 30. Any other
        // type keeps its current position.
        if(itemType == GameConst.ITEM_PROP_BOMB)
        {
           m_Icon.SetLocalPosY(40);
        }
        else if(itemType == GameConst.ITEM_PROP_UNIVERSAL_LETTER)
        {
            m_Icon.SetLocalPosY(40);
        }
        else if(itemType == GameConst.ITEM_PROP_SHUFFLE)
        {
            m_Icon.SetLocalPosY(30);
        }
        else if(itemType == GameConst.ITEM_PROP_MAGIC)
        {
            m_Icon.SetLocalPosY(30);
        }
    }

}
