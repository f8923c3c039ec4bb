/*
 * Wraps OpenIAB in-app billing for the game. It reads a product catalogue from a resource JSON,
 * maps each catalogue key to a store SKU, and runs purchases, restores and inventory queries,
 * turning store results into item grants through AY_ItemMgr and AY_MonthCard. Control is
 * event-driven: Init registers handlers on OpenIABEventManager and starts setup, and each public
 * call sets a static busy flag plus a saved key and callback that the later store event reads and
 * clears. Inventory queries all go through UpdatePrice, whose updatingPrice flag is cleared by the
 * query success or failure handler, so coroutines wait on that flag before reading the shared
 * inventory. Delivered purchases are recorded by purchase time and key in a file, so later
 * inventory scans only consume them instead of granting them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
using UnityEngine.Events;

using SimpleJSON;
using OnePF;

using SelbeRix.Common;
using SelbeRix.IAP;
using SelbeRix.Utils;
using RalbeVex.Private;


namespace RalbeVex.Public
{
	public class AY_IAPMgr
	{
		/// <summary>
		/// When true, Purchase goes to a dialog-driven simulator instead of the store, and Restore
		/// also uses a simulated dialog.
		/// </summary>
		public static bool isTestMode = false;

		private static bool verifyReceiptProcessing = false;

		/// <summary>
		/// Tag for every log line here, and also the AY_Data key under which store-fetched price
		/// data is saved and read back.
		/// </summary>
		public const string logTag = "iap";
		/// <summary>
		/// Integer results handed to the callback given to Purchase.
		/// </summary>
		public const int PURCHASE_RESULT_SUCCESSED = 0;
		public const int PURCHASE_RESULT_FAILED = 1;
		public const int PURCHASE_RESULT_CANCELED = 2;
		public const int PURCHASE_RESULT_BUSYING = 3;
		public const int PURCHASE_RESULT_ALREADY_DELIVERED = 4;
		public const int PURCHASE_RESULT_BILLING_UNAVAILABLE = 5;
		public const int PURCHASE_RESULT_ALREADY_HAD_ONE = 6;

		/// <summary>
		/// Codes passed to Restore callbacks and to NotificationRestoreResult, which picks the
		/// dialog text from them.
		/// </summary>
		public const int ENTITLED_RESTORE_SUCCESSED = 0;
		public const int ENTITLED_RESTORE_FAILED = 1;
		public const int ENTITLED_RESTORE_NOTHING = 2;
		public const int ENTITLED_RESTORE_ACCOUNT_ERROR = 3;

		/// <summary>
		/// Codes for RestoreSubScriptionItems callbacks; that method only ever reports FAILED or
		/// SUCCESSED.
		/// </summary>
		public const int SUBSCRIPTION_RESTORE_SUCCESSED = 0;
		public const int SUBSCRIPTION_RESTORE_FAILED = 1;
		public const int SUBSCRIPTION_RESTORE_BUSYING = 2;
		public const int SUBSCRIPTION_RESTORE_ACCOUNT_ERROR = 3;
		public const int SUBSCRIPTION_RESTORE_NETWORK_ERROR = 4;

		/// <summary>
		/// Values of the catalogue's "iap_type" field; an entry without one is treated as
		/// consumable by GetIapType.
		/// </summary>
		public const string IAP_TYPE_CONSUMABLE			= "consumable";
		public const string IAP_TYPE_ENTITLED			= "entitled";
		public const string IAP_TYPE_SUBSCRIPTION 		= "subscription";

		/// <summary>
		/// ItemType carried by subscription purchases; on target type 3 it switches the type lookup
		/// to the parent_id_amazon field.
		/// </summary>
		public const string ITEM_TYPE_SUBS				= "subs";

		/// <summary>
		/// Catalogue field names. KEY_ITEM_ID reads "var_name", the item whose count decides
		/// whether an entitled product is already owned and which subscription item gets validity
		/// periods.
		/// </summary>
		public const string KEY_IAP_TYPE				= "iap_type";
		public const string KEY_ITEM_ID					= "var_name";
		public const string KEY_PARENT_ID_AMAZON		= "parent_id_amazon";
		public const string KEY_SUBSCRIPTION_PERIOD		= "subscription_period";


		/// <summary>
		/// isInitialized is set only after a full non-editor Init. isBillingAvailable is set only
		/// by OnBillingSupported, and both UpdatePrice and the resume handler check it.
		/// </summary>
		private static bool isInitialized = false;
		private static bool isBillingAvailable = false;

		/// <summary>
		/// Stops InitOpenIAB from starting a second setup; cleared by either the billing-supported
		/// or the not-supported event.
		/// </summary>
		private static bool setupBusying = false;
		private static Options options = null;
		/// <summary>
		/// Inventory from the last successful query. It stays null until one arrives, and the
		/// restore and consume paths treat null as failure.
		/// </summary>
		private static Inventory inventory = null;
		/// <summary>
		/// State of the single in-flight purchase. Purchase sets it, the success and failure
		/// handlers read it after the store answers, and callbackPurchase is nulled once invoked so
		/// it fires only once.
		/// </summary>
		private static System.Action<int> callbackPurchase = null;
		private static string purchasingIapKey = null;
		private static string purchasingDeveloperPayload = null;

		/// <summary>
		/// True from UpdatePrice until OnQueryInventorySucceeded or OnQueryInventoryFailed runs.
		/// Coroutines WaitWhile on it, so they stay suspended until one of those events arrives.
		/// </summary>
		private static bool updatingPrice = false;
		private static bool purchaseBusying = false;
		private static bool restoreBusying = false;
		/// <summary>
		/// Busy flag and callback for the transaction-restore path used on target 1; cleared by
		/// OnRestoreSucceeded or OnRestoreFailed.
		/// </summary>
		private static System.Action<int> callbackRestore = null;

		/// <summary>
		/// FIFO of purchases requested while another was busy; CheckPurchaseList replays the head
		/// after each finished purchase.
		/// </summary>
		private static List<PurchaseProduct> purchaseProductList = new List<PurchaseProduct>();


		/// <summary>
		/// Resources path of the static catalogue, a JSON object keyed by iap key with per-product
		/// fields.
		/// </summary>
		private const string IAPFilePath = "Data/iap";

		/// <summary>
		/// jsonNodeIAP is the static catalogue. iapUpdateDatas holds the store-fetched price and
		/// description per SKU; it is persisted in AY_Data and preferred by GetIapData.
		/// </summary>
		private static JSONNode jsonNodeIAP = null;
		private static JSONNode iapUpdateDatas = null;

		/// <summary>
		/// Catalogue field holding the store product id for the current target, chosen in MapSku.
		/// </summary>
		private static string productIdField = string.Empty;
		/// <summary>
		/// Counts entitled items delivered during one restore; it decides between SUCCESSED and
		/// NOTHING.
		/// </summary>
		private static int restoreItemCount = 0;
		/// <summary>
		/// File holding the JSON record of delivered purchases and running totals. It is loaded
		/// once and rewritten in full after each addition.
		/// </summary>
		private const string mIAPPurchasedDataFile = "hi_iap_purchased_data";
		private static IAPPurchasedData mIAPPurchasedData;


		/// <summary>
		/// Base64 public key used to check Google purchase signatures; read in Init and read again
		/// at verify time if still empty.
		/// </summary>
		private static string googlePublicKey = string.Empty;

		/// <summary>
		/// Loads the catalogue and saved data first, so lookups and simulators work even in the
		/// editor, where the method returns before touching OpenIAB. Elsewhere it ensures the event
		/// object exists, wires the handlers, maps SKUs and then starts setup, whose result arrives
		/// later as an event.
		/// </summary>
		public static void Init()
		{
			googlePublicKey = AY_Data.GetString("appcfg", "google_key", string.Empty);

			jsonNodeIAP = JSONNode.Parse(AY_File.ReadFromResources(IAPFilePath));
			iapUpdateDatas = AY_Data.GetJsonNode(logTag);
			Debugger.Log(logTag, "AY_IAPMgr: iapUpdateDatas\n" + iapUpdateDatas);

			LoadIAPPurchasedData();

			// In the editor, no handlers are registered and isInitialized stays false past this
			// point.
			if (AY_Utils.isEditor()) 
			{
				return;
			}

			// Creates the object that receives OpenIAB callbacks only when Find returns none.
			if (GameObject.Find(typeof(OpenIABEventManager).ToString()) == null) 
			{
				new GameObject("OpenIABEventManager", typeof(OpenIABEventManager));
			}

			AddEvent();
			MapSku();

			InitOpenIAB();

			// On resume (pauseStatus false), target 2 retries setup when no setup is running and
			// billing is still unavailable.
			AY_Helper.AddOnSystem((bool pauseStatus) => {
				if (!pauseStatus) {
					if (AY_Utils.GetTargetType() == 2 && !setupBusying && !isBillingAvailable) {
						InitOpenIAB();
					}
				}
			});
			// Second resume handler, which refreshes inventory at most every 600 seconds; see
			// OnSystemCall.
			AY_Helper.AddOnSystem(OnSystemCall);

			isInitialized = true;
		}

		public static bool IsPurchaseBusying()
		{
			return purchaseBusying;
		}

		/// <summary>
		/// Number of queued purchase requests waiting behind the current one.
		/// </summary>
		public static int RestPurchaseCount()
		{
			return purchaseProductList.Count;
		}

		public static IEnumerable<string> GetAllIapKeys()
		{
			// Returns null, not an empty sequence, before Init has parsed the catalogue.
			if (jsonNodeIAP == null) 
			{
				return null;
			}
			return jsonNodeIAP.Keys;
		}

		/// <summary>
		/// Looks up by catalogue key only; a missing type or an unknown key yields "consumable".
		/// </summary>
		public static string GetIapType(string iapKey)
		{
			string type = GetIapConstData(iapKey, KEY_IAP_TYPE);

			if (string.IsNullOrEmpty(type)) 
			{
				type = IAP_TYPE_CONSUMABLE;
			}

			return type;
		}

		/// <summary>
		/// On target 3, a subscription purchase's Sku is matched against each entry's
		/// parent_id_amazon rather than used as a key. For example, a purchase with Sku "x" and
		/// ItemType "subs" takes the iap_type of the entry whose parent_id_amazon is "x".
		/// </summary>
		public static string GetIapType(Purchase p)
		{
			string type = string.Empty;
			if (AY_Utils.GetTargetType() == 3 && p.ItemType == ITEM_TYPE_SUBS)
			{
				type = FindIapValueAccordPair(KEY_PARENT_ID_AMAZON, p.Sku, KEY_IAP_TYPE);
			}
			else
			{
				type = GetIapConstData(p.Sku, KEY_IAP_TYPE);
			}

			if (string.IsNullOrEmpty(type)) 
			{
				type = IAP_TYPE_CONSUMABLE;
			}

			return type;
		}

		/// <summary>
		/// Linear scan that returns destKey's value from the first entry whose accordKey equals
		/// accordValue. It returns an empty string when nothing matches, and needs the catalogue to
		/// be loaded.
		/// </summary>
		public static string FindIapValueAccordPair(string accordKey, string accordValue, string destKey)
		{
			foreach (string iapKey in jsonNodeIAP.Keys) 
			{
				if (jsonNodeIAP[iapKey][accordKey] != null &&
					jsonNodeIAP[iapKey][accordKey].Value == accordValue && 
					jsonNodeIAP[iapKey][destKey] != null) 
				{
					return jsonNodeIAP[iapKey][destKey].Value;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// With a category, returns that field's string value; without one, returns the whole entry
		/// serialized as JSON. Either way it returns an empty string when the catalogue or field is
		/// missing.
		/// </summary>
		public static string GetIapConstData(string iapKey, string category = null)
		{
			string data = string.Empty;
			if (category != null) 
			{
				if (jsonNodeIAP != null && jsonNodeIAP[iapKey][category] != null) 
				{
					data = jsonNodeIAP[iapKey][category].Value;
				}
			} 
			else 
			{
				if (jsonNodeIAP != null && jsonNodeIAP[iapKey] != null) 
				{
					data = jsonNodeIAP[iapKey].ToString();
				}
			}
			return data;
		}

		/// <summary>
		/// Prefers the store-fetched value and falls back to the static catalogue, returning null
		/// only if neither has the field. For example, after a query "localized_price" comes from
		/// the store; before one it comes from the catalogue if present there.
		/// </summary>
		public static string GetIapData(string iapKey, string category)
		{
			if (iapUpdateDatas == null || iapUpdateDatas[iapKey][category] == null) 
			{
				if (jsonNodeIAP[iapKey][category] == null) {
					return null;
				}
				return jsonNodeIAP[iapKey][category].Value;
			}
			return iapUpdateDatas[iapKey][category].Value;
		}

		static string GetIapVarName(string iapKey)
		{
			return jsonNodeIAP[iapKey][KEY_ITEM_ID].Value;
		}

		static int GetIapVarValue(string iapKey)
		{
			return jsonNodeIAP[iapKey]["var_value"].AsInt;
		}

		/// <summary>
		/// Starts an asynchronous query for every catalogue key, and the result arrives in the
		/// query handlers, which clear updatingPrice. If billing is unavailable the method returns
		/// without setting the flag, so waiting coroutines continue at once with whatever inventory
		/// is cached.
		/// </summary>
		public static void UpdatePrice()
		{
			Debugger.Log(logTag, "AY_Iap UpdatePrice");
			if (updatingPrice || !isBillingAvailable) 
			{
				Debugger.LogError(logTag, "AY_Iap previous update_price isn't finished. isBillingAwaiable: " + isBillingAvailable);
				return;
			}

			updatingPrice = true;
			OpenIAB.queryInventory(jsonNodeIAP.Keys.ToArray<string>());
		}

		/// <summary>
		/// Only one store purchase runs at a time. A call made while busy is queued with its
		/// callback (the developerPayload is not kept) and replayed by CheckPurchaseList after the
		/// current purchase ends. The outcome arrives later through OnPurchaseSucceeded or
		/// OnPurchaseFailed.
		/// </summary>
		public static void Purchase(string iapKey, System.Action<int> callback, string developerPayload = "")
		{
			if (isTestMode) 
			{
				PurchaseSimulator (iapKey, callback, developerPayload);
				return;
			}

			if (purchaseBusying) 
			{
				Debugger.Log(logTag, "AY_Iap Previous purchase isn't finished.");
				purchaseProductList.Add (new PurchaseProduct(iapKey, callback));
				return;
			}

			Debugger.Log(logTag, "AY_Iap Purchase: " + iapKey);
			purchaseBusying = true;
			// The asynchronous handlers resolve the result from these fields, since the failure
			// event carries only an error code and a message.
			purchasingIapKey = iapKey;
			purchasingDeveloperPayload = developerPayload;
			callbackPurchase = callback;
			IAPTracker.LogIAPBegin(iapKey, GetItemInfo(iapKey), IAPMethod.App, developerPayload);

			// Subscriptions use a separate OpenIAB call; every other type, entitled included, goes
			// through purchaseProduct.
			if (GetIapType(iapKey) == IAP_TYPE_SUBSCRIPTION)
			{
				OpenIAB.purchaseSubscription(iapKey);
				return;
			}
			OpenIAB.purchaseProduct(iapKey);
			return;
		}

		private static void PurchaseSimulator(string iapKey, System.Action<int> callback, string developerPayload = "")
		{
			if (purchaseBusying) 
			{
				Debugger.Log(logTag, "AY_Iap Previous purchase isn't finished.");
				purchaseProductList.Add (new PurchaseProduct(iapKey, callback));
				return;
			}

			Debugger.Log(logTag, "AY_Iap Purchase: " + iapKey);
			purchaseBusying = true;
			purchasingIapKey = iapKey;
			callbackPurchase = callback;


			System.Action onSuccessed = ()=>
			{
				// Delivers before reporting, so the callback runs with the items already granted.
				Deliver(iapKey, false);
				if (callbackPurchase != null)
				{
					callbackPurchase(PURCHASE_RESULT_SUCCESSED);
					callbackPurchase = null;
				}
				purchaseBusying = false;
				CheckPurchaseList();
			};

			System.Action onFailed = ()=>
			{
				if (callbackPurchase != null)
				{
					callbackPurchase(PURCHASE_RESULT_FAILED);
					callbackPurchase = null;
				}
				purchaseBusying = false;
				CheckPurchaseList();
			};

			System.Action onCancel = ()=>
			{
				if (callbackPurchase != null)
				{
					callbackPurchase(PURCHASE_RESULT_CANCELED);
					callbackPurchase = null;
				}
				purchaseBusying = false;
				CheckPurchaseList();
			};

			AY_Utils.OpenAlertDialog("Purchase simulator", "purchase " + iapKey, "Success", "Fail", "Cancel", onSuccessed, onFailed, onCancel);
		}

		/// <summary>
		/// Consumes every purchase in the cached inventory on target 2 only, entitled ones
		/// included. It does nothing before Init or before the first successful query.
		/// </summary>
		public static void RestAllUnConsumableProduct()
		{
			if (!isInitialized || inventory == null || AY_Utils.GetTargetType() != 2) 
			{
				return;	
			}

			List<Purchase> ps = inventory.GetAllPurchases();

			foreach (Purchase p1 in ps) 
			{
				OpenIAB.consumeProduct(p1);
			}
		}

		/// <summary>
		/// Editor and test mode grant every entitled catalogue product through a dialog. Target 1
		/// uses the store's transaction restore, and all other targets scan a fresh or cached
		/// inventory.
		/// </summary>
		public static void Restore(System.Action<int> callback)
		{
			if (isTestMode || AY_Utils.isEditor()) 
			{
				AY_Utils.OpenAlertDialog("Restore simulator", "Restore all unconsumable products? ", "Success", "Failed", ()=> 
				{
					if (jsonNodeIAP != null) 
					{
						foreach (string iapKey in jsonNodeIAP.Keys) 
						{
							if (GetIapType(iapKey) == IAP_TYPE_ENTITLED) 
							{
								// Deliver skips an entitled item that is already owned, so
								// repeated simulated restores do not stack.
								Deliver(iapKey, true);
							}
						}
					}
					if (callback != null) 
					{
						callback(ENTITLED_RESTORE_SUCCESSED);
					}
				}, ()=> 
				{
					if (callback != null) 
					{
						callback(ENTITLED_RESTORE_FAILED);
					}
				});

				return;
			}

			if (AY_Utils.GetTargetType() == 1)
			{
				RestoreForIOS(callback);
				return;
			}

			RestoreFromQueryInventory(callback);
			return;
		}

		private static void ConsumeProduct(Purchase purchase)
		{
			OpenIAB.consumeProduct(purchase);
		}

		/// <summary>
		/// Rejects an overlapping restore at once with FAILED. Otherwise the result arrives later:
		/// OnTransactionRestored counts each delivered item, then OnRestoreSucceeded or
		/// OnRestoreFailed reports and clears the busy flag.
		/// </summary>
		private static void RestoreForIOS(System.Action<int> callback)
		{
			if (restoreBusying) 
			{
				Debugger.Log(logTag, "AY_Iap Previous restore isn't finished.");
				callback(ENTITLED_RESTORE_FAILED);
				return;
			}

			Debugger.Log(logTag, "AY_Iap Restore");
			restoreBusying = true;
            restoreItemCount = 0;
            callbackRestore = callback;
			OpenIAB.restoreTransactions();
			IAPTracker.LogIAPRestoreBegin();
		}

		private static void RestoreFromQueryInventory(System.Action<int> callback)
		{
			AY_Helper.GetInstance().StartCoroutine(QueryInventoryForRestore(callback));
		}

		/// <summary>
		/// Coroutine run on AY_Helper's instance. It queries inventory only if none is cached, then
		/// delivers every entitled purchase not already owned. For example, two entitled purchases
		/// with one item already held gives a count of 1 and SUCCESSED, while zero gives NOTHING.
		/// </summary>
		private static IEnumerator QueryInventoryForRestore(System.Action<int> callback)
		{
			Debugger.Log(logTag, "AY_Iap RestoreFromQueryInventory");
			IAPTracker.LogIAPRestoreBegin();

			int restoreResultStatus = ENTITLED_RESTORE_FAILED;

			if (inventory == null)
			{
				UpdatePrice();
				yield return new WaitWhile(()=> {
					return updatingPrice;
				});
			}
				
			// Still null if the query failed or UpdatePrice returned early. Then FAILED is
			// reported when billing is available, and ACCOUNT_ERROR otherwise, whose dialog offers
			// to add a Google account.
			if (inventory != null)
			{
				restoreItemCount = 0;
				List<Purchase> ps = inventory.GetAllPurchases();
				foreach (Purchase p in ps) 
				{
					string iapKey = p.Sku;
					if (GetIapType(p) == IAP_TYPE_ENTITLED &&
						Deliver(iapKey, true)) 
					{
						restoreItemCount++;
					}
				}
				restoreResultStatus = (restoreItemCount > 0) ? ENTITLED_RESTORE_SUCCESSED : ENTITLED_RESTORE_NOTHING;
			}
			else
			{
				restoreResultStatus = isBillingAvailable ? ENTITLED_RESTORE_FAILED : ENTITLED_RESTORE_ACCOUNT_ERROR;
			}
			
			if (callback != null) 
			{
				callback(restoreResultStatus);
			}

			NotificationRestoreResult(restoreResultStatus);

			IAPTracker.LogIAPRestoreEnd(restoreResultStatus == ENTITLED_RESTORE_SUCCESSED, restoreResultStatus.ToString());
		}

		/// <summary>
		/// On resume, after half a second, refreshes and reconciles inventory when the saved
		/// "iap_update_time" is missing or older than 600 seconds (ten minutes). The busy checks
		/// are repeated inside the delayed action because a purchase or query may have started
		/// during the delay.
		/// </summary>
		private static void OnSystemCall(bool pauseStatus)
		{
			if (pauseStatus) 
			{
			}
			else
			{
				if (!purchaseBusying &&
					!updatingPrice) 
				{
					System.Action action = ()=>
					{
						if (!purchaseBusying && !updatingPrice) 
						{
							string stampStr = AY_Data.GetString("sys", "iap_update_time", string.Empty);
							bool shouldUpdate = false;
							if (string.IsNullOrEmpty(stampStr)) 
							{
								shouldUpdate = true;
							}
							else
							{
								// The stamp is written by OnQueryInventorySucceeded as
								// UtcNow.ToString() and parsed back here for comparison with
								// UtcNow.
								System.DateTime dtPre = System.DateTime.Parse(stampStr);
								System.DateTime dtNow = System.DateTime.UtcNow;

								if ((dtNow - dtPre).TotalSeconds > 600)
								{
									shouldUpdate = true;	
								}
							}

							if (shouldUpdate)
							{
								QueryInventoryForStart();
								return;
							}
						}
					};
					AY_Helper.PerformWithDelay(0.5f, action, 1);
				}
			}
		}

		/// <summary>
		/// Grants one product's goods and reports whether anything was given. The remove-ads
		/// attachment is applied first regardless of type. Entitled products grant only when none
		/// of the var_name item is held, while consumables always grant. Goods with dayPeriod &gt;
		/// 0 go to AY_MonthCard with the purchase's PurchaseTime (or current UTC seconds when there
		/// is no purchase), others to ReceiveItem with code 2 when restoring and 107 otherwise. It
		/// returns false for subscription or other types, or when GetGoods finds nothing.
		/// </summary>
		private static bool Deliver(string iapKey, bool isRestore, Purchase purchase = null)
		{
			DeliverAttachment(iapKey);

			string type = GetIapType(iapKey);

			if (type == IAP_TYPE_ENTITLED) 
			{
				if (AY_ItemMgr.GetItemCount(GetIapVarName(iapKey)) <= 0) 
				{
					Goods goods = AY_ItemMgr.GetGoods(iapKey);
					if (goods != null) 
					{
						if (goods.dayPeriod > 0) 
						{
							string payTimeStamp = purchase == null ? AY_Utils.GetUtcDtSec().ToString() : purchase.PurchaseTime.ToString();
							AY_MonthCard.DeliverMonthCardPurchase(iapKey, payTimeStamp, goods.destItem, goods.destCount, goods.dayPeriod);
						}
						else 
						{
							JSONNode extra = JSONNode.Parse("{}");
							extra["iap_key"] = iapKey;
							AY_ItemMgr.ReceiveItem(goods.destItem, goods.destCount, isRestore ? 2 : 107, null, extra);
						}
						return true;
					}
				}
			} 
			else if (type == IAP_TYPE_CONSUMABLE) 
			{
				Goods goods = AY_ItemMgr.GetGoods(iapKey);
				if (goods != null) 
				{
					if (goods.dayPeriod > 0) 
					{
						string payTimeStamp = purchase == null ? AY_Utils.GetUtcDtSec().ToString() : purchase.PurchaseTime.ToString();
						AY_MonthCard.DeliverMonthCardPurchase(iapKey, payTimeStamp, goods.destItem, goods.destCount, goods.dayPeriod);
					}
					else 
					{
						JSONNode extra = JSONNode.Parse("{}");
						extra["iap_key"] = iapKey;
						AY_ItemMgr.ReceiveItem(goods.destItem, goods.destCount, isRestore ? 2 : 107, null, extra);
					}
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sets the persisted "is_removeads" flag for products marked is_removeads = 1, unless it
		/// is already set or the key is "pkg_coin_1".
		/// </summary>
		private static void DeliverAttachment(string iapKey)
		{
			if (jsonNodeIAP[iapKey]["is_removeads"] != null && jsonNodeIAP[iapKey]["is_removeads"].AsInt == 1) 
			{
				if (AY_Data.GetInt("sys", "is_removeads", 0) != 1 && iapKey != "pkg_coin_1")
				{
					Debug.LogError("remove ads .. ");
					AY_Data.SetInt("sys", "is_removeads", 1, true);
				}
			}
		}

		/// <summary>
		/// A purchase counts as delivered when a stored record matches both token and key. Callers
		/// pass the purchase's PurchaseTime as the token, so key "a" bought at time 12345 is stored
		/// as the pair ("12345", "a").
		/// </summary>
		private static bool IsPurchaseDelivered(string purchaseToken, string iapKey)
		{
			if (mIAPPurchasedData != null && mIAPPurchasedData.IAPDeliveredDatas != null) 
			{
				for (int i = 0; i < mIAPPurchasedData.IAPDeliveredDatas.Count; i++) 
				{
					IAPDeliveredData deliveredData = mIAPPurchasedData.IAPDeliveredDatas[i];
					if (deliveredData.purchaseToken == purchaseToken &&
						deliveredData.purchaseIAPKey == iapKey) 
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Loads only once; later calls only re-publish the success count to IAPService. A missing
		/// or empty file starts a fresh record. AddPurchaseDelivered dereferences the record, so
		/// this must have run first.
		/// </summary>
		private static void LoadIAPPurchasedData()
		{
			if (mIAPPurchasedData == null) 
			{
				string data = AY_File.ReadFromFile(mIAPPurchasedDataFile);
				if (!string.IsNullOrEmpty(data)) 
				{
					mIAPPurchasedData = UnityEngine.JsonUtility.FromJson<IAPPurchasedData>(data);
				}
				else 
				{
					mIAPPurchasedData = new IAPPurchasedData();
				}
			}
			IAPService.IAPSuccessCount = mIAPPurchasedData.IAPSuccessCount;
		}

		/// <summary>
		/// Serializes the whole record with JsonUtility and rewrites the file on every save.
		/// </summary>
		private static void SaveIAPPurchaseData()
		{
			if (mIAPPurchasedData != null) 
			{
				string data = UnityEngine.JsonUtility.ToJson(mIAPPurchasedData);
				AY_File.WriteToFile(mIAPPurchasedDataFile, data, true);
			}
		}

		/// <summary>
		/// Records a delivery, bumps the count and revenue, saves, and mirrors the totals to
		/// IAPService. Revenue uses the catalogue price divided by 100, so a price of 499 adds
		/// 4.99.
		/// </summary>
		private static void AddPurchaseDelivered(string purchaseToken, string iapKey)
		{
			mIAPPurchasedData.IAPDeliveredDatas.Add(new IAPDeliveredData(iapKey, purchaseToken));
			mIAPPurchasedData.IAPSuccessCount++;
			mIAPPurchasedData.IAPSuccessRevenue += GetIAPPrice(iapKey);
			SaveIAPPurchaseData();
			IAPService.IAPSuccessCount = mIAPPurchasedData.IAPSuccessCount;
			IAPService.IAPSuccessRevenue = mIAPPurchasedData.IAPSuccessRevenue;
		}

		/// <summary>
		/// Reverse lookup from a field value to a catalogue key, giving an empty string when none
		/// matches; used to turn Apple product ids into keys.
		/// </summary>
		private static string GetiapKeyFromKey(string key, string value)
		{
			string iapKey = string.Empty;

			foreach (string _iapKey in jsonNodeIAP.Keys) 
			{
				if (jsonNodeIAP[_iapKey][key] != null && 
					jsonNodeIAP[_iapKey][key].Value == value) 
				{
					return _iapKey;
				}
			}

			return iapKey;
		}

		/// <summary>
		/// Called after every final purchase outcome, once purchaseBusying is already false, so
		/// Purchase starts the head request instead of queueing it again; only then is the head
		/// removed.
		/// </summary>
		private static void CheckPurchaseList()
		{
			if (purchaseProductList != null && purchaseProductList.Count > 0) 
			{
				Purchase(purchaseProductList[0].iapKey, purchaseProductList[0].callback);
				purchaseProductList.RemoveAt(0);	
			}
		}

		/// <summary>
		/// Shows a dialog whose confirm button opens the Android add-account flow; used when target
		/// 2 reports error code 3.
		/// </summary>
		private static void GotoAddGoogleAccount()
		{
			System.Action onSuccessed = ()=>
			{
				AY_Android.GotoAddGoogleAccount();
			};

			AY_Utils.OpenAlertDialog(
									AY_LocalizationForAY.localizationInfo.GoogleAddAccountTitle, 
									AY_LocalizationForAY.localizationInfo.GoogleAddAccountMsg, 
									AY_LocalizationForAY.localizationInfo.GoogleAddAccountLogin, AY_LocalizationForAY.localizationInfo.BtnCancel,
			onSuccessed, null);
		}

		/// <summary>
		/// Setup finished: clears setupBusying, marks billing available and immediately reconciles
		/// inventory, so purchases left pending earlier are granted.
		/// </summary>
		private static void OnBillingSupported()
		{
			setupBusying = false;
			isBillingAvailable = true;
			
			QueryInventoryForStart();

			Debugger.Log(logTag, "AY_Iap OnBillingSupported");
		}

		private static void QueryInventoryForStart()
		{
			AY_Helper.GetInstance().StartCoroutine(QueryInventoryForStartEnumerator());
		}
				
		/// <summary>
		/// Refreshes inventory, then reconciles it. On target 3 it first consumes every purchase
		/// that is not consumable. On targets 2 and 3, consumable purchases without a delivery
		/// record are delivered as restores and recorded, and every consumable is consumed whether
		/// it was newly delivered or not. One alert tells the player when at least one purchase was
		/// granted.
		/// </summary>
		private static IEnumerator QueryInventoryForStartEnumerator()
		{
			UpdatePrice();
			yield return new WaitWhile(()=> {
				return updatingPrice;
			});

			if (inventory != null) 
			{
				if (AY_Utils.GetTargetType() == 3) 
				{
					List<Purchase> ps = inventory.GetAllPurchases();
					foreach (Purchase purchase in ps) 
					{
						if (!IAPConsumable(GetIapType(purchase))) 
						{
							ConsumeProduct(purchase);
						}
					}
				}

				int deliverCount = 0;
				if (AY_Utils.GetTargetType() == 2 || 
					AY_Utils.GetTargetType() == 3) 
				{
					List<Purchase> cps = new List<Purchase>();
					List<Purchase> ps = inventory.GetAllPurchases();
					foreach (Purchase purchase in ps) 
					{
						if (IAPConsumable(GetIapType(purchase))) 
						{
							cps.Add(purchase);
						}
					}

					// Oldest first, so deliveries follow purchase order; times 300, 100, 200
					// become 100, 200, 300.
					cps.Sort((Purchase x, Purchase y) => {
						return x.PurchaseTime.CompareTo(y.PurchaseTime);
					});

					foreach (Purchase purchase in cps) 
					{
						if (!IsPurchaseDelivered(purchase.PurchaseTime.ToString(), purchase.Sku)) 
						{
							deliverCount++;
							Deliver(purchase.Sku, true, purchase);
							// Recording before consuming means a purchase still in inventory on
							// the next scan is recognised and only consumed.
							AddPurchaseDelivered(purchase.PurchaseTime.ToString(), purchase.Sku);
							string verifyData = string.Empty;
							if (AY_Utils.GetTargetType() == 2) 
							{
								verifyData = purchase.OriginalJson;
							}

							if(AY_Utils.GetTargetType() == 3)
							{
								verifyData = purchase.Serialize();
							}
							IAPTracker.LogIAPRestoreDone(purchase.Sku, true, true, verifyData);
						}
						ConsumeProduct(purchase);
					}
				}

				if (deliverCount > 0) 
				{
					AY_Utils.OpenAlertDialog(
											AY_LocalizationForAY.localizationInfo.PurchaseArriveTitle,
											AY_LocalizationForAY.localizationInfo.PurchaseArriveMsg,
											AY_LocalizationForAY.localizationInfo.BtnOK, null);
				}
			}
		}

		/// <summary>
		/// Only releases the setup guard. Billing stays unavailable, so the target 2 resume handler
		/// will try setup again.
		/// </summary>
		private static void OnBillingNotSupported(string error)
		{
			setupBusying = false;

			Debugger.Log(logTag, "AY_Iap OnBillingNotSupported: " + error);
		}


		/// <summary>
		/// Stores the inventory, rebuilds price data for each available SKU and persists it with
		/// the update time, then rebuilds subscription validity from current purchases for
		/// AY_ItemMgr. updatingPrice is cleared last, so waiting coroutines resume only after all
		/// of this state is in place.
		/// </summary>
		private static void OnQueryInventorySucceeded(Inventory inventory)
		{
			Debugger.Log(logTag, "AY_Iap Query inventory succeeded: " + inventory);
			AY_IAPMgr.inventory = inventory;

			foreach (SkuDetails skuDetails in inventory.GetAllAvailableSkus()) 
			{			
				// Replaces the whole SKU entry, so fields absent from this query do not survive.
				iapUpdateDatas[skuDetails.Sku] = JSONNode.Parse("{}");
				if (skuDetails.Price != null) 
				{
					string price = skuDetails.Price;
					iapUpdateDatas[skuDetails.Sku]["localized_price"] = price;
				}
				
				iapUpdateDatas[skuDetails.Sku]["price"] = skuDetails.PriceValue;
				iapUpdateDatas[skuDetails.Sku]["description"] = skuDetails.Description;
			}

			AY_Data.SetJsonNode(logTag, iapUpdateDatas, true);
			AY_Data.SetString("sys", "iap_update_time", System.DateTime.UtcNow.ToString(), true);

			JSONNode validitys = JSONNode.Parse("{}");
			List<Purchase> ps = inventory.GetAllPurchases();
			// Subscription purchases are grouped by item id, with times converted from
			// milliseconds to seconds; a PurchaseTime of 1500000 becomes 1500.
			foreach (Purchase purchase in ps) 
			{
				string type = GetIapType(purchase);
				if (type == IAP_TYPE_SUBSCRIPTION) 
				{
					string itemId = string.Empty;
					if (AY_Utils.GetTargetType() == 3) 
					{
						itemId = FindIapValueAccordPair(KEY_PARENT_ID_AMAZON, purchase.Sku, KEY_ITEM_ID);
					}
					else
					{
						itemId = GetIapConstData(purchase.Sku, KEY_ITEM_ID);
					}

					if (!string.IsNullOrEmpty(itemId)) 
					{
						// The first subscription for an item creates its empty array, and later
						// ones append to it.
						if (validitys[itemId]["validity_periods"] == null) 
						{
							validitys[itemId]["validity_periods"] = JSONNode.Parse("[]");
						}

						JSONNode validity = JSONNode.Parse("{}");
						validity["purchase_time"].AsInt = (int)(purchase.PurchaseTime / 1000);
						validity["expired_time"].AsInt = (int)(purchase.CancelTime / 1000);
						validitys[itemId]["validity_periods"].Add(validity);
					}
				}
			}
			AY_ItemMgr.SetAllSubscriptionItem(validitys);

			updatingPrice = false;
		}

		/// <summary>
		/// Clears the flag so waiting coroutines continue; they then see the previous inventory, or
		/// null if none was ever loaded.
		/// </summary>
		private static void OnQueryInventoryFailed(string error)
		{
			Debugger.Log(logTag, "AY_Iap OnQueryInventoryFailed: " + error);

			updatingPrice = false;
		}

		/// <summary>
		/// Dispatches by target: 2 checks the Google signature and 3 delivers directly. Afterwards
		/// the busy state and saved callback are always cleared and the queue replayed. The
		/// sub-handlers receive the callback as an argument because the field is nulled here.
		/// </summary>
		private static void OnPurchaseSucceeded(Purchase purchase)
		{
			Debugger.Log(logTag, "AY_Iap OnPurchaseSucceeded: " + purchase.Serialize());

			if (AY_Utils.GetTargetType() == 2) 
			{		
				OnPurchaseSucceededGoogle(purchase, callbackPurchase);
			}

			if (AY_Utils.GetTargetType() == 3) 
			{		
				OnPurchaseSucceededAmazon(purchase, callbackPurchase);
			}

			purchaseBusying = false;
			callbackPurchase = null;
			CheckPurchaseList();
		}

		/// <summary>
		/// The signature check calls verifyCallback before returning, so delivery and reporting
		/// finish before the consume step below. On success, subscriptions get a validity entry
		/// with expired_time 0 plus the attachment, while other types go through Deliver and are
		/// recorded.
		/// </summary>
		private static void OnPurchaseSucceededGoogle(Purchase purchase, System.Action<int> action)
		{
			string iapKey = purchase.Sku;

			System.Action<bool> verifyCallback = (bool isSuccess) => 
			{
				if (isSuccess) 
				{
					if (GetIapType(iapKey) == IAP_TYPE_SUBSCRIPTION) 
					{
						string itemId = GetIapConstData(iapKey, KEY_ITEM_ID);
						JSONNode validity = JSONNode.Parse("{}");
						validity["purchase_time"].AsInt = (int)(purchase.PurchaseTime / 1000);
						validity["expired_time"].AsInt = 0;
						AY_ItemMgr.AddSubScriptionItemValidity(itemId, validity);
						DeliverAttachment(iapKey);
					}
					else
					{
						Deliver(iapKey, false, purchase);
						AddPurchaseDelivered(purchase.PurchaseTime.ToString(), iapKey);
					}
					if (action != null) 
					{
						action(PURCHASE_RESULT_SUCCESSED);
					}
					IAPTracker.LogIAPEnd(iapKey, GetItemInfo(iapKey), 1, IAPMethod.App, purchase.OriginalJson, string.Empty, purchasingDeveloperPayload);
				}
				else
				{
					if (action != null) 
					{
						action(PURCHASE_RESULT_FAILED);
					}
					IAPTracker.LogIAPEnd(iapKey, GetItemInfo(iapKey), 0, IAPMethod.App, jsonNodeIAP[purchasingIapKey].ToString(), "verify failed", purchasingDeveloperPayload);
				}
			};
			
			IapPurchaseVerifyGoogle(purchase, verifyCallback);

			if (IAPConsumable(GetIapType(purchase.Sku))) 
			{
				ConsumeProduct(purchase);
			}
		}

		/// <summary>
		/// Resolves the product from the saved purchasingIapKey, not from the purchase's Sku. It
		/// applies the grant, consumes the purchase whatever its type and then reports success.
		/// </summary>
		private static void OnPurchaseSucceededAmazon(Purchase purchase, System.Action<int> action)
		{
			string iapKey = purchasingIapKey;
			if (GetIapType(iapKey) == IAP_TYPE_SUBSCRIPTION) 
			{
				string itemId = GetIapConstData(iapKey, KEY_ITEM_ID);
				JSONNode validity = JSONNode.Parse("{}");
				validity["purchase_time"].AsInt = (int)(purchase.PurchaseTime / 1000);
				validity["expired_time"].AsInt = 0;
				AY_ItemMgr.AddSubScriptionItemValidity(itemId, validity);
				DeliverAttachment(iapKey);
			}
			else
			{
				Deliver(iapKey, false, purchase);
				AddPurchaseDelivered(purchase.PurchaseTime.ToString(), iapKey);
			}


			ConsumeProduct(purchase);

			if (action != null) 
			{
				action(PURCHASE_RESULT_SUCCESSED);
			}

			IAPTracker.LogIAPEnd(purchasingIapKey, GetItemInfo(iapKey), 1, IAPMethod.App, purchase.OriginalJson, string.Empty, purchasingDeveloperPayload);
		}

		/// <summary>
		/// Picks the outcome from target and code. Target 1 with a message containing "cancel",
		/// target 2 with -1005 and target 3 with 6 give CANCELED. Code 7 on targets 2 and 3 has its
		/// own branch. Code 3 on target 2 gives BILLING_UNAVAILABLE and the add-account prompt, and
		/// anything else gives FAILED. Every branch clears the busy flag and replays the queue.
		/// </summary>
		private static void OnPurchaseFailed(int errorCode, string errorMessage)
		{
			Debugger.Log(logTag, "AY_Iap OnPurchaseFailed: " + errorCode + " " + errorMessage);

			if ((AY_Utils.GetTargetType() == 1 && errorMessage.ToLower().Contains("cancel")) ||
				(AY_Utils.GetTargetType() == 2 && errorCode == -1005) || 
				(AY_Utils.GetTargetType() == 3 && errorCode == 6)) 
			{
				if (callbackPurchase != null)
				{
					callbackPurchase(PURCHASE_RESULT_CANCELED);
					callbackPurchase = null;
				}

				IAPTracker.LogIAPEnd(purchasingIapKey, GetItemInfo(purchasingIapKey), 0, IAPMethod.App, jsonNodeIAP[purchasingIapKey].ToString(), errorMessage, purchasingDeveloperPayload);

				purchaseBusying = false;
				CheckPurchaseList();
				return;
			}

			if (AY_Utils.GetTargetType() == 3 || AY_Utils.GetTargetType() == 2) 
			{
				// For consumables, the purchase is reported failed and QueryInventoryForConsume
				// consumes inventory purchases that already have delivery records. For other
				// types, a dialog offers a grant as a restore: confirming delivers and reports
				// SUCCESSED once the second dialog is dismissed, and cancelling reports CANCELED.
				if (errorCode == 7) 
				{
					if (IAPConsumable(GetIapType(purchasingIapKey))) 
					{
						if (callbackPurchase != null) 
						{
							callbackPurchase(PURCHASE_RESULT_FAILED);
							callbackPurchase = null;
						}

						AY_Helper.GetInstance().StartCoroutine(QueryInventoryForConsume());
						IAPTracker.LogIAPEnd(purchasingIapKey, GetItemInfo(purchasingIapKey), 0, IAPMethod.App, jsonNodeIAP[purchasingIapKey].ToString(), errorMessage, purchasingDeveloperPayload);
					} 
					else 
					{
						System.Action onSuccessed = ()=>
						{
							Deliver(purchasingIapKey, true);
							AY_Utils.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.FreePurchaseArriveTitle, AY_LocalizationForAY.localizationInfo.FreePurchaseArriveMsg, AY_LocalizationForAY.localizationInfo.BtnOK,	()=>
							{
								if (callbackPurchase != null)
								{
									callbackPurchase(PURCHASE_RESULT_SUCCESSED);
									callbackPurchase = null;
								}
							});
							IAPTracker.LogIAPRestoreDone(purchasingIapKey, false, false, "Item already have");
						};

						System.Action onCancel = ()=>
						{
							if (callbackPurchase != null)
							{
								callbackPurchase(PURCHASE_RESULT_CANCELED);
								callbackPurchase = null;
							}
							IAPTracker.LogIAPEnd(purchasingIapKey, GetItemInfo(purchasingIapKey), 0, IAPMethod.App, jsonNodeIAP[purchasingIapKey].ToString(), errorMessage, purchasingDeveloperPayload);
						};

						AY_Utils.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.FreePurchaseTitle, AY_LocalizationForAY.localizationInfo.FreePurchaseMsg, AY_LocalizationForAY.localizationInfo.BtnOK, AY_LocalizationForAY.localizationInfo.BtnCancel, onSuccessed, onCancel);
					}

					purchaseBusying = false;
					CheckPurchaseList();
					return;
				}
			}

			if (AY_Utils.GetTargetType() == 2 && errorCode == 3)
			{
				if (callbackPurchase != null)
				{
					callbackPurchase(PURCHASE_RESULT_BILLING_UNAVAILABLE);
					callbackPurchase = null;
				}
				GotoAddGoogleAccount();
				IAPTracker.LogIAPEnd(purchasingIapKey, GetItemInfo(purchasingIapKey), 0, IAPMethod.App, jsonNodeIAP[purchasingIapKey].ToString(), errorMessage, purchasingDeveloperPayload);

				purchaseBusying = false;
				CheckPurchaseList();
				return;
			}

			if (callbackPurchase != null)
			{
				callbackPurchase(PURCHASE_RESULT_FAILED);
				callbackPurchase = null;
			}

			IAPTracker.LogIAPEnd(purchasingIapKey, GetItemInfo(purchasingIapKey), 0, IAPMethod.App, jsonNodeIAP[purchasingIapKey].ToString(), errorMessage, purchasingDeveloperPayload);

			purchaseBusying = false;
			CheckPurchaseList();
		}

		/// <summary>
		/// After a refresh, consumes purchases that already have delivery records: consumables on
		/// any target, and purchases of every type on target 3. Undelivered ones are left for
		/// QueryInventoryForStartEnumerator.
		/// </summary>
		private static IEnumerator QueryInventoryForConsume()
		{
			UpdatePrice();
			yield return new WaitWhile(()=> {
				return updatingPrice;
			});
			
			if (inventory != null) 
			{
				List<Purchase> ps = inventory.GetAllPurchases();
				foreach (Purchase purchase in ps) 
				{
					if (IAPConsumable(GetIapType(purchase)) || 
						AY_Utils.GetTargetType() == 3)
					{
						if (IsPurchaseDelivered(purchase.PurchaseTime.ToString(), purchase.Sku)) 
						{
							ConsumeProduct(purchase);
						}
					}
				}
			}
		}

		private static bool IAPConsumable(string iapType)
		{
			return iapType == IAP_TYPE_CONSUMABLE;	
		}

		private static void OnConsumePurchaseSucceeded(Purchase purchase)
		{
			Debugger.Log(logTag, "AY_Iap OnConsumePurchaseSucceeded: " + purchase);
		}

		private static void OnConsumePurchaseFailed(string error)
		{
			Debugger.Log(logTag, "AY_Iap OnConsumePurchaseFailed: " + error);
		}

		/// <summary>
		/// Target 1 restore event for one transaction. The Apple SKU is mapped back to a catalogue
		/// key through iap_id_apple, and only entitled products not already owned are delivered and
		/// counted. An unmapped SKU yields an empty key whose type defaults to consumable, so it is
		/// skipped.
		/// </summary>
		private static void OnTransactionRestored(string sku)
		{
			Debugger.Log(logTag, "AY_Iap Transaction restored: " + sku);

			string iapKey = GetiapKeyFromKey("iap_id_apple", sku);
			if (GetIapType(iapKey) == IAP_TYPE_ENTITLED &&
				Deliver(iapKey, true)) 
			{
				restoreItemCount++;
				IAPTracker.LogIAPRestoreDone(iapKey, false, false, string.Empty);
			}
		}

		/// <summary>
		/// Reports NOTHING when no restored transaction delivered anything, then clears the
		/// callback and busy flag.
		/// </summary>
		private static void OnRestoreSucceeded()
		{
			Debugger.Log(logTag, "AY_Iap OnRestoreSucceeded");
			int restoreStatusCode = ENTITLED_RESTORE_SUCCESSED;
			if (restoreItemCount <= 0) 
			{
				restoreStatusCode = ENTITLED_RESTORE_NOTHING;
			}
			if (callbackRestore != null) 
			{
				callbackRestore(restoreStatusCode);
				callbackRestore = null;
			}
			NotificationRestoreResult(restoreStatusCode);
			restoreBusying = false;
			IAPTracker.LogIAPRestoreEnd(true, string.Empty);
		}

		private static void OnRestoreFailed(string error)
		{
			Debugger.Log(logTag, "AY_Iap OnRestoreFailed: " + error);
			if (callbackRestore != null) 
			{
				callbackRestore(ENTITLED_RESTORE_FAILED);
			}
			callbackRestore = null;
			NotificationRestoreResult(ENTITLED_RESTORE_FAILED);
			restoreBusying = false;
			IAPTracker.LogIAPRestoreEnd(false, error);
		}

		/// <summary>
		/// When OpenIAB's object is destroyed during a target 2 purchase, waits half a second and
		/// then settles the pending purchase from inventory.
		/// </summary>
		private static void OnOpenIABDestroyed()
		{
			System.Action action = ()=>
			{
				if (purchaseBusying && AY_Utils.GetTargetType() == 2) 
				{
					AY_Helper.GetInstance().StartCoroutine(QueryInventoryForPurchase());
				}
			};
			AY_Helper.PerformWithDelay(0.5f, action, 1);
		}

		/// <summary>
		/// If the purchase is still pending after the refresh, an undelivered purchase of the saved
		/// key goes to OnPurchaseSucceeded. A missing or already-delivered purchase, or a failed
		/// query, goes to OnPurchaseFailed with code -1, which reaches the generic FAILED branch.
		/// </summary>
		private static IEnumerator QueryInventoryForPurchase()
		{
			UpdatePrice();
			yield return new WaitWhile(()=> {
				return updatingPrice;
			});
			
			if (purchaseBusying) 
			{
				if (inventory != null) 
				{
					string iapKey = purchasingIapKey;
					Purchase purchase = inventory.GetPurchase(iapKey);
					if (purchase != null && !IsPurchaseDelivered(purchase.PurchaseTime.ToString(), purchase.Sku)) 
					{
						OnPurchaseSucceeded(purchase);
					}
					else
					{
						OnPurchaseFailed(-1, "No purchase in inventory!");
					}
				}
				else
				{
					OnPurchaseFailed(-1, "Query inventory failed!");
				}
			}
		}

		/// <summary>
		/// Only refreshes inventory; subscription validity itself is rebuilt in
		/// OnQueryInventorySucceeded. It reports SUCCESSED whenever any inventory exists after the
		/// wait, including a previously cached one.
		/// </summary>
		public static void RestoreSubScriptionItems(System.Action<int> callback)
		{
			AY_Helper.GetInstance().StartCoroutine(RestoreSubScriptionItemsEnumerator(callback));
		}
		
		private static IEnumerator RestoreSubScriptionItemsEnumerator(System.Action<int> callback)
		{
			UpdatePrice();
			yield return new WaitWhile(()=> {
				return updatingPrice;
			});

			if (callback != null) 
			{
				callback(inventory == null ? SUBSCRIPTION_RESTORE_FAILED : SUBSCRIPTION_RESTORE_SUCCESSED);
			}
		}

		/// <summary>
		/// ACCOUNT_ERROR shows a dialog whose confirm opens the Android add-account flow. Every
		/// other code shows an OK dialog with the matching message, and unknown codes use the
		/// failure text.
		/// </summary>
		static void NotificationRestoreResult(int statusCode)
		{
			if (statusCode == ENTITLED_RESTORE_ACCOUNT_ERROR) 
			{
				System.Action onSuccessed = ()=>
				{
					AY_Android.GotoAddGoogleAccount();
				};
				AY_Utils.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.RestoreTitle, AY_LocalizationForAY.localizationInfo.RestoreMsgAccountError, AY_LocalizationForAY.localizationInfo.GoogleAddAccountLogin, AY_LocalizationForAY.localizationInfo.BtnCancel, onSuccessed, null);
			}
			else
			{
				string resultMsg = AY_LocalizationForAY.localizationInfo.RestoreMsgFail;
				if (statusCode == ENTITLED_RESTORE_SUCCESSED) 
				{
					resultMsg = AY_LocalizationForAY.localizationInfo.RestoreMsgSuccess;
				}
				else if (statusCode == ENTITLED_RESTORE_FAILED) 
				{
					resultMsg = AY_LocalizationForAY.localizationInfo.RestoreMsgFail;
				}
				else if (statusCode == ENTITLED_RESTORE_NOTHING) 
				{
					resultMsg = AY_LocalizationForAY.localizationInfo.RestoreMsgNothing;
				}
				
				AY_Utils.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.RestoreTitle, resultMsg, AY_LocalizationForAY.localizationInfo.BtnOK, null);
			}
		}



		/// <summary>
		/// Subscribes with +=, so each call adds another copy of every handler.
		/// </summary>
		private static void AddEvent()
		{
			OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
			OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
			OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
			OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
			OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
			OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;	
			OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
			OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
			OpenIABEventManager.transactionRestoredEvent += OnTransactionRestored;
			OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceeded;
			OpenIABEventManager.restoreFailedEvent += OnRestoreFailed;
			OpenIABEventManager.openIABDestroyedEvent += OnOpenIABDestroyed;
		}

		/// <summary>
		/// Tells OpenIAB which store product id belongs to each catalogue key, using the target's
		/// iap_id_* field: 1 Apple, 2 Google, 3 Amazon, any other value Apple. Entries with a
		/// missing or empty id are not mapped. It also sets productIdField, which GetKeyByProductId
		/// and the receipt check read later.
		/// </summary>
		private static void MapSku()
		{
			string storeName = OpenIAB_iOS.STORE;

			if (AY_Utils.GetTargetType() == 1) 
			{
				Debugger.Log(logTag, "AY_Iap MapSku for apple store.");
				productIdField = "iap_id_apple";
				storeName = OpenIAB_iOS.STORE;
			}
			else if(AY_Utils.GetTargetType() == 2) 
			{
				Debugger.Log(logTag, "AY_Iap MapSku for google play.");
				productIdField = "iap_id_google";
				storeName = OpenIAB_Android.STORE_GOOGLE;
			}
			else if(AY_Utils.GetTargetType() == 3) 
			{
				Debugger.Log(logTag, "AY_Iap MapSku for amazon app store.");
				productIdField = "iap_id_amazon";
				storeName = OpenIAB_Android.STORE_AMAZON;
			}
			else
			{
				Debugger.Log(logTag, "AY_Iap MapSku for apple store.");
				productIdField = "iap_id_apple";
				storeName = OpenIAB_iOS.STORE;
			}

			foreach (string key in jsonNodeIAP.Keys) 
			{
				if (jsonNodeIAP[key][productIdField] != null && !string.IsNullOrEmpty(jsonNodeIAP[key][productIdField].Value)) 
				{
					OpenIAB.mapSku(key, storeName, jsonNodeIAP[key][productIdField].Value);
				}
			}
		}

		/// <summary>
		/// Limits both preferred and available stores to the target's store, and only Google gets a
		/// public key. Inventory is not checked during setup; UpdatePrice fetches it after
		/// billingSupported fires.
		/// </summary>
		private static void InitOpenIAB()
		{
			if (setupBusying) 
			{
				return;
			}
			setupBusying = true;

			options = new Options();
			if (AY_Utils.GetTargetType() == 1) 
			{
				options.prefferedStoreNames = new string[]{OpenIAB_iOS.STORE};
				options.availableStoreNames = new string[]{OpenIAB_iOS.STORE};
			}
			else if (AY_Utils.GetTargetType() == 2) 
			{
				options.storeKeys = new Dictionary<string,string>(){{OpenIAB_Android.STORE_GOOGLE, googlePublicKey}};
				options.prefferedStoreNames = new string[]{OpenIAB_Android.STORE_GOOGLE};
				options.availableStoreNames = new string[]{OpenIAB_Android.STORE_GOOGLE};
			}
			else if (AY_Utils.GetTargetType () == 3) 
			{
				options.prefferedStoreNames = new string[]{OpenIAB_Android.STORE_AMAZON};
				options.availableStoreNames = new string[]{OpenIAB_Android.STORE_AMAZON};	
			}
			else
			{
				options.prefferedStoreNames = new string[]{OpenIAB_iOS.STORE};
				options.availableStoreNames = new string[]{OpenIAB_iOS.STORE};
			}

			options.checkInventory = false;
			options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
			options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;

			OpenIAB.enableDebugLogging(true);
			OpenIAB.init(options);
		}
		/// <summary>
		/// Reverse lookup through the current target's product id field; returns null when no entry
		/// matches.
		/// </summary>
		private static string GetKeyByProductId(string productId)
		{
			foreach (string key in jsonNodeIAP.Keys) 
			{
				if (jsonNodeIAP[key][productIdField] != null &&
					jsonNodeIAP[key][productIdField].Value == productId) 
				{
					return key;
				}
			}
			return null;
		}

		/// <summary>
		/// Catalogue prices are in hundredths, so a price of 199 becomes "1.99"; a missing price
		/// reads as 0.
		/// </summary>
		private static IDictionary<string, string> GetItemInfo(string iapKey)
		{
			IDictionary<string, string> itemInfo = new Dictionary<string, string>();
			if (iapKey != null &&
				jsonNodeIAP != null &&
				jsonNodeIAP[iapKey] != null) 
			{
				itemInfo["price"] = ((jsonNodeIAP[iapKey]["price"].AsDouble / 100)).ToString();
			}

			return itemInfo;
		}

		private static double GetIAPPrice(string iapKey)
		{
			if (iapKey != null &&
				jsonNodeIAP != null &&
				jsonNodeIAP[iapKey] != null) 
			{
				return (jsonNodeIAP[iapKey]["price"].AsDouble / 100);
			}

			return 0;
		}

		/// <summary>
		/// Rejects a missing purchase, signature or original JSON at once. Otherwise it checks the
		/// Base64 signature over the UTF-8 bytes of the original JSON with the Base64 public key
		/// and reports the result synchronously. Malformed Base64 makes Convert.FromBase64String
		/// throw a FormatException instead of reporting false.
		/// </summary>
		private static void IapPurchaseVerifyGoogle(Purchase purchase, System.Action<bool> action = null)
		{
			if (purchase == null || string.IsNullOrEmpty(purchase.Signature) || string.IsNullOrEmpty(purchase.OriginalJson)) 
			{
				if (action != null) 
				{
					action(false);
				}
				return;
			}

			if (string.IsNullOrEmpty(googlePublicKey)) 
			{
				googlePublicKey = AY_Data.GetString("appcfg", "google_key", string.Empty);
			}
			byte[] data = System.Text.Encoding.UTF8.GetBytes(purchase.OriginalJson);
			byte[] sign = System.Convert.FromBase64String(purchase.Signature);
			byte[] key = System.Convert.FromBase64String(googlePublicKey);
			bool isSuccess = AY_CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(data, sign, key);
			if (action != null) 
			{
				action(isSuccess);
			}
		}

		/// <summary>
		/// Posts the receipt to the production endpoint, or to the sandbox one when the "sandbox"
		/// flag is set. When DealWithIAPVerifyResponse returns -1, it posts again to the sandbox
		/// endpoint and reports that answer instead; results are PURCHASE_RESULT codes.
		/// </summary>
		private static void IapPurchaseVerifyIOS(Purchase purchase, System.Action<int> action = null)
		{
			if (purchase == null || string.IsNullOrEmpty(purchase.Receipt)) 
			{
				if (action != null) 
				{
					action(PURCHASE_RESULT_FAILED);
				}
				return;
			}

			bool isSanbox = AY_Data.GetInt("sys", "sandbox", 0) > 0;
			string verifyReceiptLinkProduction = isSanbox ? "https://sandbox.itunes.apple.com/verifyReceipt" : "https://buy.itunes.apple.com/verifyReceipt";
			string verifyReceiptLinkSandbox = "https://sandbox.itunes.apple.com/verifyReceipt";
			string receiptJson = string.Format("{{\"receipt-data\": \"{0}\"}}", purchase.Receipt);

			AY_Helper.NetworkHelper(verifyReceiptLinkProduction, receiptJson, (WWW www)=>
			{
				Debugger.Log(logTag, "IapPurchaseVerifyIOS [text]: " + www.text + " [error]: " + www.error);
				int verifyResult = DealWithIAPVerifyResponse(www, purchase.Sku);
				if (verifyResult == -1)
				{
					AY_Helper.NetworkHelper(verifyReceiptLinkSandbox, receiptJson, (WWW wwwSandbox)=>
					{
						int verifyResultSandbox = DealWithIAPVerifyResponse(wwwSandbox, purchase.Sku);
						if (action != null)
						{
							action(verifyResultSandbox);
						}
					});
				}
				else
				{
					if (action != null)
					{
						action(verifyResult);
					}
				}
			});
		}

		/// <summary>
		/// Returns FAILED on a network error, a missing status or missing receipt fields, and -1
		/// for status 21007, which makes the caller retry on sandbox. For status 0 it requires
		/// product_id to match the catalogue id for the SKU's key, and purchase_date_ms within
		/// 604800 seconds (seven days) of now. It then returns SUCCESSED when the purchase and
		/// original dates are equal and CANCELED otherwise. For example, purchase_date_ms 1000000
		/// is compared as 1000 seconds.
		/// </summary>
		private static int DealWithIAPVerifyResponse(WWW www, string sku)
		{
			int verifyResult = PURCHASE_RESULT_FAILED;
			if (string.IsNullOrEmpty(www.error)) 
			{
				var data = JSONNode.Parse(www.text);
				if (data != null && data["status"] != null)
				{
					if (data["status"].AsInt == 21007)
					{
						verifyResult = -1;
					}
					else if (data["status"].AsInt == 0 &&
						data["receipt"]["purchase_date_ms"]!=null && 
						data["receipt"]["product_id"]!=null && 
						data["receipt"]["original_purchase_date_ms"]!=null)
					{
						string purchaseTimeStamp = data["receipt"]["purchase_date_ms"].Value;
						string originalTimeStamp = data["receipt"]["original_purchase_date_ms"].Value;

						long purchaseTime = 0;
						long.TryParse(purchaseTimeStamp, out purchaseTime);

						string productId = data["receipt"]["product_id"].Value;
						string verifyIap = GetiapKeyFromKey("iap_id_apple", sku);
						
						if (Mathf.Abs(AY_Utils.GetUtcDtSec() - purchaseTime / 1000) < 604800 && 
							productId == GetIapConstData(verifyIap, productIdField))							
						{
							if (purchaseTimeStamp == originalTimeStamp)
							{
								verifyResult = PURCHASE_RESULT_SUCCESSED;
							}
							else
							{
								verifyResult = PURCHASE_RESULT_CANCELED;
							}
						}
					}
				}
			}
			return verifyResult;
		}

		/// <summary>
		/// Queue entry for a deferred Purchase request, holding only the key and the callback.
		/// </summary>
		private class PurchaseProduct
		{
			public PurchaseProduct(string mIapKey, System.Action<int> mCallback)
			{
				iapKey = mIapKey;
				callback = mCallback;
			}

			public string iapKey
			{
				get;
				private set;
			}

			public System.Action<int> callback
			{
				get;
				private set;
			}
		}
	}
}
