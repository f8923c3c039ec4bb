/*
 * Keeps the player's item counts and subscription validity periods, and turns catalogue goods into
 * item changes. The static constructor loads three sources: the saved item list from
 * ay_item_recorder.jsn, the goods catalogue from the Data/goods resource, and the subscription
 * recorder file. Purchases go through BuyItem: IAP goods are handed to AY_IAPMgr, and other goods
 * trade a source item for a dest item through ConsumeItem and ReceiveItem. Every count change goes
 * through SetItemCount on the shared allItems list and is then written back by SaveItemRecorder.
 * Subscription periods live in a separate JSON node that is changed only by the internal setters,
 * and each of those setters saves the file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using SelbeRix.Utils;

namespace RalbeVex.Public
{
    static public class AY_ItemMgr
    {
        /// <summary>
        /// Parsed goods catalogue; the constructor reads it once to build goodsDic.
        /// </summary>
        static JSONNode jsonNodeItem;

        const string itemFilePath = "Data/goods";
        const string ITEM_RECORDER = "ay_item_recorder";
        const string SUBSCRIPTION_ITEM_RECORDER_FILE = "subscription_item_recorder";

        /// <summary>
        /// In-memory subscription state, keyed by item id, where each item holds a validity_periods
        /// array of {purchase_time, expired_time} objects in UTC seconds.
        /// </summary>
        static JSONNode subscriptionItemRecorder;
        public const string KEY_VALIDITY_PERIODS = "validity_periods";
        public const string KEY_ITEM_EXPIRED_TIME = "expired_time";
        public const string KEY_PURCHASE_TIME = "purchase_time";
           
        const string SOURCE_ITEM = "source_item";
        const string DEST_ITEM = "dest_item";
        const string SOURCE_COUNT = "source_count";
        const string DEST_COUONT = "dest_count";
        const string DAY_PERIOD = "day_period";

        public const string CHANGEABLE_ITEM_RECORDER = "changeable";

        /// <summary>
        /// Event name that ReceiveItem dispatches, with an item_id / item_count / item_source
        /// payload.
        /// </summary>
        public const string EVENT_RECEIVE_ITEM = "event_receive_item";

        //物品获得的来源
        //IAP
        public const int GET_ITEM_SOURCE_PURCHASE = 1;
        //RESTORE
        public const int GET_ITEM_SOURCE_RESTORE = 2;
        //生命包
        public const int GET_ITEM_SOURCE_GIVEN = 3;
        //通过道具兑换
        public const int GET_ITEM_SOURCE_EXCHANGE = 4;
        //通过兑换码
        public const int GET_ITEM_SOURCE_REDEEM = 5;
        //看广告奖励
        public const int GET_ITEM_REWARD_AD = 6;
        //从本地邮件中获取
        public const int GET_ITEM_SOURCE_MAIL_LOCAL = 7;
        //从远程邮件中获取
        public const int GET_ITEM_SOURCE_MAIL_REMOTE = 8;
        //月卡奖励邮件中获得
        public const int GET_ITEM_SOURCE_MAIL_MONTH_CARD = 9;
        //好友邀请奖励
        public const int GET_ITEM_SOURCE_FB_INVITE = 10;
        //其他
        public const int GET_ITEM_SOURCE_OTHERS = 11;

        // 1xx - nult游戏内的值
        //通过游戏玩法获得（user_actions）
        public const int GET_ITEM_SOURCE_USE_COIN = 101;
        //星级宝箱
        public const int GET_ITEM_SOURCE_STAR_CHEST = 102;
        //等级宝箱
        public const int GET_ITEM_SOURCE_LEVEL_CHEST = 103;
        //Starter Pack
        public const int GET_ITEM_SOURCE_STARTER_PACK = 104;
        //赠送
        public const int GET_ITEM_SOURCE_SEND = 105;
        //每日礼物
        public const int GET_ITEM_SOURCE_DAILY_GIFT = 106;

        //通过卡牌获得
        public const int GET_ITEM_SOURCE_IAP_COIN = 107;
        //查看到谜题奖励
        public const int GET_ITEM_SOURCE_SEND_BY_FEEDBACK = 108;
        //道具保底
        public const int GET_ITEM_SOURCE_GUARANTY = 109;
        //看视频
        public const int GET_ITEM_SOURCE_WATCH_VIDEO = 110;

        /// <summary>
        /// Goods keyed by their catalogue key, filled once in the static constructor.
        /// </summary>
        static Dictionary<string, Goods> goodsDic;
        /// <summary>
        /// Distinct dest items of all goods; InitItemCount and InitGTAWithItemInfo iterate over it.
        /// </summary>
        static List<string> allItemIds;

        static List<AY_ItemInfo> itemList = new List<AY_ItemInfo>();

        /// <summary>
        /// Single in-memory copy of all counts; it is replaced wholesale when the save file has
        /// content.
        /// </summary>
        static AllItem allItems = new AllItem();

        /// <summary>
        /// Serializable so that JsonUtility writes its public fields, including the per-source
        /// history.
        /// </summary>
        [Serializable]
        public class AY_ItemInfo
        {
            public string itemID;
            public int count;
            public List<AY_ItemSrcInfo> srcDetails = new List<AY_ItemSrcInfo>();

            public AY_ItemInfo(string itemID, int count = 0)
            {
                this.itemID = itemID;
                this.count = count;
            }
        }

        public static AllItem AllItems
        {
            get
            {
                return allItems;
            }

            set
            {
                allItems = value;
            }
        }

        /// <summary>
        /// One entry per source code for an item: value accumulates the received amounts and
        /// getTime counts the receipts.
        /// </summary>
        [Serializable]
        public class AY_ItemSrcInfo
        {
            public int srcID;
            public int value;
            public int getTime;

            /// <summary>
            /// The parameters are in a different order from the fields: the third argument, count,
            /// lands in value.
            /// </summary>
            public AY_ItemSrcInfo(int srcID, int getTime = 0, int count = 0)
            {
                this.srcID = srcID;
                this.value = count;
                this.getTime = getTime;
            }
        }

        /// <summary>
        /// Wrapper object so that JsonUtility, which needs an object at the root, can save and load
        /// the list.
        /// </summary>
        [Serializable]
        public class AllItem
        {
            public List<AY_ItemInfo> itemList = new List<AY_ItemInfo>();

            /// <summary>
            /// Debug text such as "hint:3, coin:120, ", ending with a trailing separator.
            /// </summary>
            public override string ToString()
            {
                string res = string.Empty;
                foreach (var item in itemList)
                {
                    res += item.itemID + ":" + item.count + ", ";
                }

                return res;
            }
        }


        static AY_ItemMgr()
        {
            allItemIds = new List<string>();

            // A missing or empty file leaves allItems as the empty default instance.
            string jsonStr = AY_File.ReadFromFile(string.Format("/{0}.jsn", ITEM_RECORDER));
            if (!string.IsNullOrEmpty(jsonStr))
            {
                allItems = JsonUtility.FromJson<AllItem>(jsonStr);
            }

            jsonNodeItem = JSONNode.Parse(AY_File.ReadFromResources(itemFilePath));

            goodsDic = new Dictionary<string, Goods>();
            foreach (var itemKey in jsonNodeItem.Keys)
            {
                Goods good = new Goods();
                good.goodsId = itemKey;
                // is_iap uses int.Parse, so a missing or non-numeric value throws here, while the
                // count fields below fall back to 0 through TryParse.
                good.isIAP = int.Parse(jsonNodeItem[itemKey]["is_iap"].Value);
                good.sourceItem = jsonNodeItem[itemKey][SOURCE_ITEM].Value;
                good.destItem = jsonNodeItem[itemKey][DEST_ITEM].Value;

                int retInt;
                if (int.TryParse(jsonNodeItem[itemKey][SOURCE_COUNT].Value, out retInt))
                {
                    good.sourceCount = retInt;
                }

                if (int.TryParse(jsonNodeItem[itemKey][DEST_COUONT].Value, out retInt))
                {
                    good.destCount = retInt;
                }

                if (int.TryParse(jsonNodeItem[itemKey][DAY_PERIOD].Value, out retInt))
                {
                    good.dayPeriod = retInt;
                }

                // Several goods can grant the same item, so the id is added only once.
                if (!allItemIds.Contains(good.destItem))
                {
                    allItemIds.Add(good.destItem);
                }

                goodsDic.Add(itemKey, good);
            }

            string subScriptionItemJsonString = AY_File.ReadFromFile(SUBSCRIPTION_ITEM_RECORDER_FILE);
            subscriptionItemRecorder = subScriptionItemJsonString.GetJsonMap();
        }

        static void OldConstructer()
        {
        }

        /// <summary>
        /// Runs the one-time migrations before seeding counts, so that a migrated value is in place
        /// before any default is written for the same item.
        /// </summary>
        public static void Init()
        {
            // The sys flag makes this copy from the apprecorder profile run once; after that the
            // flag stays 1.
            if (AY_Data.GetInt("sys", "transfer_item_data_finished", 0) == 0)
            {
                TransferItemData("apprecorder", new string[] { "hint" });

                AY_Data.SetInt("sys", "transfer_item_data_finished", 1);
            }

            TransferItemDataToNewJson();

            InitGTAWithItemInfo();
        }

        private static void TransferItemDataToNewJson()
        {
            if (AY_Data.GetInt("sys", "transfer_item_data_finished2", 0) == 0)
            {
                TransferItemDataToNewSrc(ITEM_RECORDER, new string[] { "hint" });

                AY_Data.SetInt("sys", "transfer_item_data_finished2", 1);
            }
        }

        public static bool GetSubScriptionItemValidity(string itemId)
        {
            return GetSubScriptionItemValidity(itemId, AY_Utils.GetUtcDtSec());
        }

        /// <summary>
        /// Returns true if any period has purchase_time &lt;= utcSeconds and either utcSeconds
        /// &lt;= expired_time or expired_time == 0, where 0 means no end. Example: purchase 1000,
        /// expired 2000; t=1500 gives true, t=2500 gives false.
        /// </summary>
        public static bool GetSubScriptionItemValidity(string itemId, int utcSeconds)
        {
            if (subscriptionItemRecorder != null && subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS] != null)
            {
                foreach (var validityPeriod in subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS].Childs)
                {
                    if (validityPeriod[KEY_PURCHASE_TIME] != null && validityPeriod[KEY_ITEM_EXPIRED_TIME] != null)
                    {
                        if (validityPeriod[KEY_PURCHASE_TIME].AsInt <= utcSeconds)
                        {
                            if (utcSeconds <= validityPeriod[KEY_ITEM_EXPIRED_TIME].AsInt
                                || validityPeriod[KEY_ITEM_EXPIRED_TIME].AsInt == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public static bool GetSubScriptionItemExpiredValidity(string itemId)
        {
            // Uses the value of GetTodayFirstUtcSec, not the current second.
            return GetSubScriptionItemExpiredValidity(itemId, AY_Utils.GetTodayFirstUtcSec());
        }

        /// <summary>
        /// Unlike the overload above, this ignores purchase_time, so a period that has not started
        /// yet still counts as long as it has not expired.
        /// </summary>
        public static bool GetSubScriptionItemExpiredValidity(string itemId, int utcSeconds)
        {
            if (subscriptionItemRecorder != null && subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS] != null)
            {
                foreach (var validityPeriod in subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS].Childs)
                {
                    if (validityPeriod[KEY_ITEM_EXPIRED_TIME] != null)
                    {
                        if (utcSeconds <= validityPeriod[KEY_ITEM_EXPIRED_TIME].AsInt
                                || validityPeriod[KEY_ITEM_EXPIRED_TIME].AsInt == 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static string GetSubScriptionItemValidityString()
        {
            string sVaildity = string.Empty;

            if (subscriptionItemRecorder != null)
            {
                sVaildity += subscriptionItemRecorder.ToString();

                // Converts the times in a parsed copy, so the live recorder keeps its numeric
                // times; times of 0 are left as 0.
                var tempJsonNode = JSONNode.Parse(subscriptionItemRecorder.ToString());
                foreach (var item in tempJsonNode.Keys)
                {
                    foreach (var validityPeriod in tempJsonNode[item][KEY_VALIDITY_PERIODS].Childs)
                    {
                        if (validityPeriod[KEY_PURCHASE_TIME] != null && validityPeriod[KEY_ITEM_EXPIRED_TIME] != null)
                        {
                            if (validityPeriod[KEY_PURCHASE_TIME].AsInt != 0)
                            {
                                validityPeriod[KEY_PURCHASE_TIME] = AY_Utils.GetReadableTime(validityPeriod[KEY_PURCHASE_TIME].AsInt).ToString("u");
                            }

                            if (validityPeriod[KEY_ITEM_EXPIRED_TIME].AsInt != 0)
                            {
                                validityPeriod[KEY_ITEM_EXPIRED_TIME] = AY_Utils.GetReadableTime(validityPeriod[KEY_ITEM_EXPIRED_TIME].AsInt).ToString("u");
                            }
                        }
                    }
                }

                sVaildity += "\n" + tempJsonNode.ToString();
            }

            return sVaildity;
        }

        public static void RestoreSubScriptionItems(Action<int> callback)
        {
            AY_IAPMgr.RestoreSubScriptionItems(callback);
        }

        internal static void SetSubScriptionItemValidity(string itemId, JSONNode validityTime, bool saveNow=true)
        {
            // Replaces the whole periods array for the item rather than appending to it.
            subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS] = validityTime;

            if (saveNow)
            {
                SaveSubScriptionItemRecorder();
            }
        }

        internal static void AddSubScriptionItemValidity(string itemId, JSONNode vailidityPeriod)
        {
            // Creates the array on first use so that Add has a list to append to.
            if (subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS] == null)
            {
                subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS] = JSONNode.Parse("[]");
            }

            subscriptionItemRecorder[itemId][KEY_VALIDITY_PERIODS].Add(vailidityPeriod);

            SaveSubScriptionItemRecorder();
        }

        internal static void SetAllSubscriptionItem(JSONNode subScriptionItems)
        {
            subscriptionItemRecorder = subScriptionItems;
            SaveSubScriptionItemRecorder();
        }

        internal static void DeleteAllSubScriptionItem()
        {
            subscriptionItemRecorder = JSONNode.Parse("{}");
            SaveSubScriptionItemRecorder();
        }

        internal static Goods GetGoods(string iapKey)
        {
            if (goodsDic.ContainsKey(iapKey))
            {
                return goodsDic[iapKey];
            }

            return null;
        }

        static public void InitGTAWithItemInfo()
        {
            var aniPropToApp = JSONNode.Parse("{}");
            // Reading each count through GetItemCount also seeds and saves an entry for any
            // catalogue item that has none yet.
            foreach (string itemId in allItemIds)
            {
                aniPropToApp["items"][itemId].AsInt = GetItemCount(itemId);
            }
        }
        /// <summary>
        /// Copies a count from the old recorder only when that value is &gt;= 0 and the item has no
        /// entry yet, read as -1. The copy is not saved here.
        /// </summary>
        public static void TransferItemDataToNewSrc(string oldItemRecorder, params string[] itemIds)
        {
            int initVal = -1;
            foreach (string itemId in itemIds)
            {
                int oldVal = AY_Data.GetInt(oldItemRecorder, itemId, initVal);
                // Exists is checked first because calling GetItemCount on a missing item would
                // seed it from the default and make it look present.
                int val = allItems.itemList.Exists(p => p.itemID == itemId) ? GetItemCount(itemId) : initVal;
                if (oldVal != initVal && oldVal >= 0 && val == initVal)
                {
                    SetItemCount(itemId, oldVal, false);
                }
            }
        }

        /// <summary>
        /// Copies a count from the old profile file into AY_Data's ay_item_recorder only when the
        /// old value is &gt;= 0 and no value is there yet (read as -1). Example: old hint=5 and
        /// none in the new store gives SetItemCount("hint", 5), which saves at once.
        /// </summary>
        public static void TransferItemData(string oldItemRecorder, params string[] itemIds)
        {
            int initVal = -1;
            foreach (string itemId in itemIds)
            {
                int oldVal = AY_Data.GetInt(oldItemRecorder, itemId, initVal);
                int val = AY_Data.GetInt(ITEM_RECORDER, itemId, initVal);
                if (oldVal != initVal && oldVal >= 0 && val == initVal)
                {
                    SetItemCount(itemId, oldVal, true);
                }
            }
        }

        /// <summary>
        /// Seeds every catalogue item that has no entry, then writes the file once instead of once
        /// per item.
        /// </summary>
        public static void InitItemCount()
        {
            foreach (string itemId in allItemIds)
            {
                SetItemCount(itemId, GetItemCount(itemId), false);
            }
            SaveItemRecorder();
        }

        public static int GetItemCount(string itemId)
        {
            AY_ItemInfo retItemInfo = allItems.itemList.Find(p => p.itemID == itemId);

            // No entry means the item was never recorded, so its starting count comes from the
            // default.
            if (retItemInfo == null)
            {
                return GetItemVdItem(itemId);
            }

            return retItemInfo.count;
        }

        public static string GetItemCountInfo()
        {
            string res = string.Empty;
            // Produces text like "booster_shuffle.2,booster_wand.0,…" with a trailing comma;
            // reading a booster that has no entry seeds it.
            res += "booster_shuffle." + AY_ItemMgr.GetItemCount("booster_shuffle") + ",";
            res += "booster_wand." + AY_ItemMgr.GetItemCount("booster_wand") + ",";
            res += "booster_power." + AY_ItemMgr.GetItemCount("booster_power") + ",";
            res += "booster_bomb." + AY_ItemMgr.GetItemCount("booster_bomb") + ",";

            return res;
        }

        /// <summary>
        /// Reads gameparams key iap_vd_&lt;itemId&gt;, defaulting to 0, and stores it at once with
        /// a save, so later reads find the entry. Example: booster_bomb has no entry and
        /// iap_vd_booster_bomb=3, so 3 is returned and saved.
        /// </summary>
        static int GetItemVdItem(string itemId)
        {
            int def = AY_Data.GetInt("gameparams", "iap_vd_" + itemId, 0);
            SetItemCount(itemId, def);
            return def;
        }

        public static int GetGoodCountByID(string goodsId, int def = 0)
        {
            if (goodsDic.ContainsKey(goodsId))
            {
                return goodsDic[goodsId].destCount;
            }

            return def;
        }

        public static string GetDestItemByID(string goodsId)
        {
            if (goodsDic.ContainsKey(goodsId))
            {
                return goodsDic[goodsId].destItem;
            }

            return null;
        }

        /// <summary>
        /// Pass saveNow=false when batching several changes, and save once at the end.
        /// </summary>
        public static void SetItemCount(string itemId, int count, bool saveNow = true)
        {
            AY_ItemInfo retItemInfo = GetAddItemInfo(itemId);
            retItemInfo.count = count;

            if (saveNow)
            {
                SaveItemRecorder();
            }
        }

        static void SaveItemRecorder()
        {
            // Writes to the same path the static constructor reads from.
            string jsonStr = JsonUtility.ToJson(allItems, true);
            AY_File.WriteToFile(string.Format("/{0}.jsn", ITEM_RECORDER), jsonStr);
        }
        
        /// <summary>
        /// Callback codes: 1 for unknown goods; for IAP goods, whatever AY_IAPMgr.Purchase reports;
        /// GET_ITEM_SOURCE_OTHERS (11) when too little of the source item is held; 0 after a
        /// successful exchange.
        /// </summary>
        public static void BuyItem(string goodsId, Action<int> callback, string developerPayload="")
        {
            Debugger.Log("iap", "AY_ItemMgr BuyItem: goodsId " + goodsId);        
            
            if (!goodsDic.ContainsKey(goodsId))
            {
                if (callback != null)
                {
                    callback.Invoke(1);
                }
                return;
            }

            Goods good = goodsDic[goodsId];
            if (good.isIAP == 1)
            {
                AY_IAPMgr.Purchase(good.goodsId, (ret) =>
                {
                    if (callback != null)
                    {
                        callback.Invoke(ret);
                    }
                }, developerPayload);

                return;
            }

            // Example: sourceCount 100 with 80 held gives 80 < 100, so the callback gets 11 and
            // nothing changes.
            int count = GetItemCount(good.sourceItem);
            if (count < good.sourceCount)
            {
                if (callback != null)
                {
                    callback.Invoke(GET_ITEM_SOURCE_OTHERS);
                }
                return;
            }

            // The consume step is checked before the receive step, so the exchange never grants
            // the dest item without taking the cost first.
            ConsumeItem(good.sourceItem, good.sourceCount);
            ReceiveItem(good.destItem, good.destCount, GET_ITEM_SOURCE_EXCHANGE);

            if (callback != null)
            {
                callback.Invoke(0);
            }
        }

        public static void ConsumeItem(string itemId, int count, Action<bool> callback = null, string levelStatus = "", string itemUseTag = "")
        {
            // A zero or negative count returns without calling the callback at all.
            if (count <= 0)
                return;
            int oldCount = GetItemCount(itemId);
            if (oldCount < count)
            {
                if (callback != null)
                {
                    callback.Invoke(false);
                }
                return;
            }

            // This saves straight away, so the deduction is persisted before the callback runs.
            SetItemCount(itemId, oldCount - count);

            if (callback != null)
            {
                callback.Invoke(true);
            }
        }

        public static void ReceiveItem(string itemId, int count, int source=GET_ITEM_SOURCE_GIVEN, Action<bool> callback=null, JSONNode attachMsg=null)
        {
            Debugger.Log("iap", string.Format("AY_ItemMgr ReceiveItem itemId:{0} count{1}", itemId, count));
            // A zero or negative count returns without logging, dispatching or calling the
            // callback.
            if (count <= 0) return;
            if (itemId == "item_coin")
            {
                CoinCountTextTweenAnim.Instance.InitCount(count);
            }
            // Not saved here, because AddSourceCount saves right after, so one write covers both
            // the count and the source history.
            SetItemCount(itemId, GetItemCount(itemId) + count, false);
            AddSourceCount(itemId, count, source);

            GameApp.gtaService.LogItemGot(itemId, count, source);

            JSONNode atts = JSONNode.Parse("{}");
            atts["item_id"] = itemId;
            atts["item_count"].AsInt = count;
            atts["item_source"].AsInt = source;

            if(attachMsg != null)
            {
                foreach (var key in attachMsg.Keys)
                {
                    // Extra keys are copied as strings and overwrite the base keys if their names
                    // match.
                    atts[key] = attachMsg[key].Value;
                }
            }
            AY_EventDispatcher.Instance.Dispatch(AY_ItemMgr.EVENT_RECEIVE_ITEM, atts);


            if (callback != null)
            {
                callback.Invoke(true);
            }
        }

        /// <summary>
        /// Finds the entry for the id, or appends a new one with count 0 and no source history.
        /// </summary>
        static AY_ItemInfo GetAddItemInfo(string itemId)
        {
            AY_ItemInfo indexItemInfo = allItems.itemList.Find(p => p.itemID == itemId);
            if (indexItemInfo == null)
            {
                indexItemInfo = new AY_ItemInfo(itemId);
                allItems.itemList.Add(indexItemInfo);
            }

            return indexItemInfo;
        }

        private static void AddSourceCount(string itemId, int count, int source, bool saveNow = true)
        {
            AY_ItemInfo retItemInfo = GetAddItemInfo(itemId);

            AY_ItemSrcInfo retItemSrcInfo = retItemInfo.srcDetails.Find(p => p.srcID == source);
            if (retItemSrcInfo == null)
            {
                retItemSrcInfo = new AY_ItemSrcInfo(source);
                retItemInfo.srcDetails.Add(retItemSrcInfo);
            }

            // Example: receiving 3 and then 2 from source 4 leaves value=5 and getTime=2.
            retItemSrcInfo.value += count;
            retItemSrcInfo.getTime += 1;

            if(saveNow)
            {
                SaveItemRecorder();
            }
        }

        public static int GetSourceCount(string itemId, int source)
        {
            AY_ItemSrcInfo retItemSrcInfo = GetSourceInfo(itemId, source);

            if (retItemSrcInfo == null)
            {
                return 0;
            }

            return retItemSrcInfo.value;
        }

        /// <summary>
        /// Goes through GetAddItemInfo, so querying an unknown item adds an empty entry in memory,
        /// which is written out by the next save.
        /// </summary>
        public static AY_ItemSrcInfo GetSourceInfo(string itemId, int source)
        {
            AY_ItemInfo retItemInfo = GetAddItemInfo(itemId);

            return retItemInfo.srcDetails.Find(p => p.srcID == source);
        }

        /// <summary>
        /// Returns false for unknown goods and for IAP goods whose type is neither entitled nor
        /// consumable; every other path grants the item and returns true.
        /// </summary>
        internal static bool ResoreItem(string goodsId)
        {
            Debugger.Log("iap", "AY_ItemMgr ResoreItem: goodsId " + goodsId);

            if (!goodsDic.ContainsKey(goodsId))
            {
                return false;
            }

            Goods good = goodsDic[goodsId];
            if (good.isIAP > 0)
            {
                string sIapType = AY_IAPMgr.GetIapType(goodsId);
                if (sIapType == "entitled")
                {
                    // An entitled item is granted again only if the player holds none, so
                    // restoring it twice does not stack.
                    if (GetItemCount(good.destItem) <= 0)
                    {
                        ReceiveItem(good.destItem, good.destCount, GET_ITEM_SOURCE_RESTORE);
                    }

                    return true;
                }
                else if (sIapType == "consumable")
                {
                    JSONNode attachMsg = JSONNode.Parse("{}");
                    attachMsg["iap_key"] = goodsId;
                    // Consumable restores always grant, and the iap_key is attached to the receive
                    // event payload.
                    ReceiveItem(good.destItem, good.destCount, GET_ITEM_SOURCE_RESTORE, null, attachMsg);

                    return true;
                }

                return false;
            }

            ReceiveItem(good.destItem, good.destCount, GET_ITEM_SOURCE_RESTORE);
            return true;
        }

        static public void Restore(Action<int> callback)
        {
            AY_IAPMgr.Restore(callback);
        }

        static string GetItemDefaultKey(string itemId)
        {
            return string.Format("iap_vd_{0}", itemId);
        }

        private static void SaveSubScriptionItemRecorder()
        {
            // Logs the readable form before writing the raw JSON.
            Debug.Log("SaveSubScriptionItemRecorder:\n" + GetSubScriptionItemValidityString());
            AY_File.WriteToFile(SUBSCRIPTION_ITEM_RECORDER_FILE, subscriptionItemRecorder.ToString());
        }
    }

}
