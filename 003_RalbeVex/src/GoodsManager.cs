/*
 * Wraps the item manager for coins and other goods: buying through AY_ItemMgr or AY_MonthCard,
 * granting and consuming items, and raising events so the UI can update. Purchase results go out
 * through onBuyResult as 0 success, 1 failed or 2 cancelled. Failed purchases are kept in
 * buyStatusDic under an id so TryBuyAgain can retry them or CancelBuy can drop them. Init must be
 * called before "event_receive_item" is heard; coin and starter pack deliveries then refresh the
 * home screen and grant the pack contents once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using RalbeVex.Public;
using SimpleJSON;

public class GoodsManager
{
    #region IAP operation variable
    public const string IAP_KEY_CARD_COIN_1 = "card_coin_1";
    #endregion

    public const string RECORDER = "recorder";

    /// <summary>
    /// Arguments are the count and the item id.
    /// </summary>
    public class GoodsIncreaseEvent : UnityEvent<int, string>
    {

    }

    public static string itemIncreaseAudio = "Gethints";

    public static GoodsIncreaseEvent onGoodsIncrease = new GoodsIncreaseEvent();

    public class GoodsDecreaseEvent : UnityEvent<int, string>
    {

    }

    public static GoodsDecreaseEvent onGoodsDecrease = new GoodsDecreaseEvent();

    #region buy events
    public class BuyResultEvent : UnityEvent<int, int, string>
    { }

    /// <summary>
    /// params : 0-buySucceed, 1-buyFailed, 2-buyCanceld
    /// params : item buy id, 
    /// </summary>
    public static BuyResultEvent onBuyResult = new BuyResultEvent();
    #endregion

    #region buy variable
    /// <summary>
    /// Ids are handed out only to failed purchases; post-increment means the first failure gets 0.
    /// Success and cancel report the current value without advancing it.
    /// </summary>
    static int buyId = 0;
    public class IAPInfo
    {
        public int buyId;
        public string buyFailedGoodsId;
        public string buyFailedTrialLevelCountStr;
    }

    static Dictionary<int, IAPInfo> buyStatusDic = new Dictionary<int, IAPInfo>();
    #endregion

    public static void Init()
    {
        AY_EventDispatcher.Instance.AddListener("event_receive_item", OnReceiveItem);
    }

    #region msg show format method

    /// <summary>
    /// The singular text is used for 1 or less, including 0 and negatives; the plural otherwise.
    /// The count fills the format placeholder.
    /// </summary>
    private static string GetCoinMsg(int count)
    {
        string msg = null;

        if (count <= 1)
        {
            msg = string.Format(AY_Localization.GetViewText("Others", "PlusCoinsPop_Single"), count);
        }
        else
        {
            msg = string.Format(AY_Localization.GetViewText("Others", "PlusCoinsPop_Plural"), count);
        }

        return msg;
    }

    private static string GetHintMsg(int count)
    {
        string msg = null;

        if (count <= 1)
        {
            msg = string.Format(AY_Localization.GetViewText("Others", "PlusHintsPop_Single"), count);
        }
        else
        {
            msg = string.Format(AY_Localization.GetViewText("Others", "PlusHintsPop_Plural"), count);
        }

        return msg;
    }
    #endregion

    /// <summary>
    /// evt.data is read as a JSONNode with item_id and item_source. Coins from source 2 refresh the
    /// coin display. The welcome pack from source 107 or 2 grants its contents, and source 2 also
    /// refreshes coins.
    /// </summary>
    static void OnReceiveItem(AY_Event evt)
    {
        JSONNode itemInfo = evt.data as JSONNode;

        string itemId = itemInfo["item_id"].Value;
        int itemSource = itemInfo["item_source"].AsInt;

        // purchase coin
        if (itemId == "item_coin")
        {
            if (itemSource == 2)
            {
                UpdateCoinCount();
            }
        }
        else if (itemId == "pkg_welcome_1")
        {
            if (itemSource == 107 || itemSource == 2)
            {
                GetItemStaterPack();

                if (itemSource == 2)
                {
                    UpdateCoinCount();
                }
            }
        }
    }

    private static void UpdateCoinCount()
    {
        HomeScreen homeScreen = GameObject.FindObjectOfType<HomeScreen>();
        if (homeScreen)
        {
            homeScreen.UpdateCoinCount();
        }
    }

    #region Get item starter pack sale
    /// <summary>
    /// The "HaveBuyGiftPack" flag is set before the grant, so a repeat delivery grants nothing.
    /// Only coin entries raise onGoodsIncrease.
    /// </summary>
    private static void GetItemStaterPack()
    {
        bool HaveInitStarterPack = AY_Data.GetBool("eventrecorder", "HaveBuyGiftPack", false);
        if (!HaveInitStarterPack)
        {
            AY_Data.SetBool("eventrecorder", "HaveBuyGiftPack", true,true);

            List<ItemInfo> packageitems = LevelsDataMngr.Instance.GiftPackItemList;
            foreach (ItemInfo item in packageitems)
            {
                if (item.itemType == "item_coin")
                    IncreaseGoods(item.itemType, item.itemCount, AY_ItemMgr.GET_ITEM_SOURCE_STARTER_PACK, true);
                else
                    IncreaseGoods(item.itemType, item.itemCount, AY_ItemMgr.GET_ITEM_SOURCE_STARTER_PACK, false);
            }
        }
    }
    #endregion

    #region buy goods
    public static void BuyCoin(string goodsId, bool updateHintBtn = true)
    {
        BuyGoods("item_coin", goodsId, updateHintBtn);
    }

    /// <summary>
    /// Uses the same return codes as BuyGoods, but success raises no onGoodsIncrease.
    /// </summary>
    public static void BuyMonthCard(string goodsId, bool updateHintBtn = true)
    {
        AY_MonthCard.PurchaseMonthCard(goodsId, delegate (int ret)
        {
            if (ret == 0)
            {
                int count = AY_ItemMgr.GetGoodCountByID(goodsId);

                onBuyResult.Invoke(0, buyId, goodsId);

                buyStatusDic.Remove(buyId);
            }
            else if (ret == 2 || ret == 4 || ret == 5)
            {
                onBuyResult.Invoke(2, buyId, goodsId);
            }
            else
            {
                int id = buyId++;

                IAPInfo info = new IAPInfo();
                info.buyId = id;
                info.buyFailedGoodsId = goodsId;
                info.buyFailedTrialLevelCountStr = null;

                buyStatusDic.Add(id, info);

                onBuyResult.Invoke(1, id, goodsId);
            }
        }, string.Empty);
    }

    /// <summary>
    /// ret 0 is success, 2, 4 or 5 is cancel, and anything else is failure. On success, the count
    /// from GetGoodCountByID goes through onGoodsIncrease when updateHintBtn is set.
    /// </summary>
    public static void BuyGoods(string itemID, string goodsId, bool updateHintBtn = true)
    {
        AY_ItemMgr.BuyItem(goodsId, delegate (int ret)
        {
            if (ret == 0) // success
            {
                int count = AY_ItemMgr.GetGoodCountByID(goodsId);

                if (updateHintBtn)
                    onGoodsIncrease.Invoke(count, itemID);

                onBuyResult.Invoke(0, buyId, goodsId);

                buyStatusDic.Remove(buyId);
            }
            else if (ret == 2 || ret == 4 || ret == 5) // Cancel
            {
                onBuyResult.Invoke(2, buyId, goodsId);
            }
            else // Failed
            {
                // Example: with buyId at 3, the record gets id 3 and buyId becomes 4.
                int id = buyId++;

                IAPInfo info = new IAPInfo();
                info.buyId = id;
                info.buyFailedGoodsId = goodsId;
                info.buyFailedTrialLevelCountStr = null;

                buyStatusDic.Add(id, info);

                onBuyResult.Invoke(1, id, goodsId);
            }
        }, string.Empty);
    }

    /// <summary>
    /// The record is removed before retrying, so a repeated failure is stored under a new id; the
    /// retry passes false to skip onGoodsIncrease.
    /// </summary>
    public static void TryBuyAgain(int id, string itemID = "item_coin")
    {
        if (!buyStatusDic.ContainsKey(id))
        {
            return;
        }

        IAPInfo info = buyStatusDic[id];

        // restart buy goods
        string goodsId = info.buyFailedGoodsId;

        if (!string.IsNullOrEmpty(goodsId))
        {
            buyStatusDic.Remove(id);
            BuyGoods(itemID, goodsId, false);
        }
    }

    /// <summary>
    /// Unknown ids are ignored.
    /// </summary>
    public static void CancelBuy(int id)
    {
        if (!buyStatusDic.ContainsKey(id))
        {
            return;
        }

        buyStatusDic.Remove(id);
    }
    #endregion

    public static void ShowHintIncMessage(int count, float delay)
    {
        if (count <= 0)
            return;

        GameUtils.WaitForSecondsDo(delay, delegate
        {
        });
    }

    public static void ShowCoinIncMessage(int count, float delay)
    {
        if (count <= 0)
            return;
    }

    /// <summary>
    /// A count of zero or less grants nothing and raises no event.
    /// </summary>
    public static void IncreaseGoods(string itemID, int count, int source, bool updateBtnText = true)
    {
        if (count <= 0)
            return;

        if (count > 0)
        {
            AY_ItemMgr.ReceiveItem(itemID, count, source);
        }

        if (updateBtnText)
        {
            onGoodsIncrease.Invoke(count, itemID);
        }
    }

    public static void IncreaseCoin(int count, int source, bool updateBtn = true)
    {
        IncreaseGoods("item_coin", count, source, updateBtn);
    }

    public static void DecreaseCoin(int count)
    {
        DecreaseGoods(count, "item_coin");
    }


    /// <summary>
    /// Negative counts are ignored; zero consumes nothing but still raises onGoodsDecrease with 0.
    /// </summary>
    public static void DecreaseGoods(int count, string itemID)
    {
        if (count < 0)
            return;

        if (count > 0)
        {
            AY_ItemMgr.ConsumeItem(itemID, count);
        }

        onGoodsDecrease.Invoke(count, itemID);
    }

    /// <summary>
    /// Only coins are counted; every other id returns 0.
    /// </summary>
    public static int GetItemCount(string itemID)
    {
        if (itemID == "item_coin")
            return AY_ItemMgr.GetItemCount("item_coin");
        else
            return 0;
    }

    /// <summary>
    /// The call below binds to the one-parameter overload, since C# prefers the candidate with no
    /// omitted optional arguments, so it does not recurse. A count of 0 or less is replaced by the
    /// default.
    /// </summary>
    public static int GetItemCount(string itemID, int defaullCount = 0)
    {
        int count = GetItemCount(itemID);

        if (count <= 0)
            count = defaullCount;

        return count;
    }

    public static int coinCount
    {
        get
        {
            return GetItemCount("item_coin");
        }
    }
}
