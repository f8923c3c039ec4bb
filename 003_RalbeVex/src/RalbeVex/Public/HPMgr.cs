using System;
using UnityEngine.Events;
using SimpleJSON;

namespace RalbeVex.Public
{
	/// <summary>
	/// Lives. The hearts are the item "item_heart" of the item store; a new player gets the
	/// gameparams default "iap_vd_item_heart". While there are fewer than full_strength hearts, one
	/// comes back every ReceiveInterval seconds (gameparams hp_receive_interval divided by the
	/// archive's eRecoverSpeed); the archive's eWaitTime holds the UTC second the next one arrives,
	/// 0 while none is awaited. Refills stop at full; hearts bought or won may go above it.
	/// Prices of the items bought with coins are the gameparams "item_convert" object:
	/// {"item_id": {"count": n, "coins": [price of the 1st purchase, 2nd, ...]}}.
	/// </summary>
	public class HPMgr
	{
		public enum LifeType
		{
			Recovering,
			Full,
		}

		private const string GameParams = "gameparams";
		// The refill interval while the heart test cheat is on.
		private const int TestReceiveInterval = 60;

		private static HPMgr instance;

		public static UnityEvent OnHPChange = new UnityEvent();

		/// <summary>
		/// Set by the "testhp" cheat: hearts then come back every minute.
		/// </summary>
		public static bool isTestMode = false;

		public static HPMgr Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new HPMgr();
				}
				return instance;
			}
		}

		public static int FullCount
		{
			get { return PersistentConfigData.FullStrengthNum; }
		}

		/// <summary>
		/// Seconds between two hearts.
		/// </summary>
		public static int ReceiveInterval
		{
			get
			{
				if (isTestMode)
				{
					return TestReceiveInterval;
				}
				int speed = Math.Max(1, PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eRecoverSpeed, 1));
				return AY_Data.GetInt(GameParams, "hp_receive_interval", 1800) / speed;
			}
		}

		/// <summary>
		/// When the next heart arrives; now when none is awaited.
		/// </summary>
		public static DateTime HpReceiveTime
		{
			get
			{
				int next = NextReceiveSec;
				return next > 0 ? AY_Utils.GetReadableTime(next) : DateTime.Now;
			}
		}

		private static int NextReceiveSec
		{
			get { return PlayerArchiveDataMngr.Instance.GetCommonDataAsInt(ArvhiveCommonProps.eWaitTime, 0); }
			set { PlayerArchiveDataMngr.Instance.SetCommonData(ArvhiveCommonProps.eWaitTime.ToString(), value.ToString()); }
		}

		public static int GetItemHeartCount()
		{
			return AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_HEART);
		}

		public static LifeType GetLifeType()
		{
			return GetItemHeartCount() >= FullCount ? LifeType.Full : LifeType.Recovering;
		}

		/// <summary>
		/// Adds the hearts that came back since the last look and keeps the refill timer running
		/// while there are fewer than full.
		/// </summary>
		public static void AddHPCount()
		{
			int count = GetItemHeartCount();
			int next = NextReceiveSec;
			if (count >= FullCount)
			{
				if (next != 0)
				{
					NextReceiveSec = 0;
				}
				return;
			}
			int now = AY_Utils.GetUtcDtSec();
			int interval = ReceiveInterval;
			if (next <= 0)
			{
				NextReceiveSec = now + interval;
				return;
			}
			if (now < next)
			{
				return;
			}
			int received = 1 + (now - next) / interval;
			int add = Math.Min(received, FullCount - count);
			AY_ItemMgr.SetItemCount(GameConst.ITEM_PROP_HEART, count + add);
			NextReceiveSec = count + add >= FullCount ? 0 : next + received * interval;
			OnHPChange.Invoke();
		}

		/// <summary>
		/// Spends up to count hearts (none when there are fewer) and starts the refill timer.
		/// </summary>
		public static void ConsumeHP(int count)
		{
			AddHPCount();
			AY_ItemMgr.ConsumeItem(GameConst.ITEM_PROP_HEART, count);
			AddHPCount();
			OnHPChange.Invoke();
		}

		/// <summary>
		/// Gives an item through the item store, recorded under source; for hearts the refill timer
		/// stops once they are full.
		/// </summary>
		public static void IncreaseItem(string itemType, int count, int source)
		{
			AY_ItemMgr.ReceiveItem(itemType, count, source);
			if (itemType == GameConst.ITEM_PROP_HEART)
			{
				AddHPCount();
				OnHPChange.Invoke();
			}
		}

		/// <summary>
		/// Time left to the next heart as "mm:ss", after adding the hearts already due.
		/// </summary>
		public static string GetCountDownTime()
		{
			AddHPCount();
			int next = NextReceiveSec;
			int left = next > 0 ? Math.Max(0, next - AY_Utils.GetUtcDtSec()) : 0;
			return string.Format("{0:D2}:{1:D2}", left / 60, left % 60);
		}

		/// <summary>
		/// The price and the items of the times-th purchase of itemId (0 and 1 both mean the first);
		/// past the listed prices the last one holds. Null for an item without a price.
		/// </summary>
		public ItemConvert GetItemConvert(string itemId, int times = 0)
		{
			JSONNode node = AY_Data.GetJsonNode(GameParams, "item_convert");
			if (node == null || node[itemId] == null)
			{
				return null;
			}
			JSONArray coins = node[itemId]["coins"].AsArray;
			int index = Math.Min(Math.Max(times - 1, 0), coins.Count - 1);
			ItemConvert convert = new ItemConvert();
			convert.coinCount = coins[index].AsInt;
			convert.item = new ItemInfo(itemId, node[itemId]["count"].AsInt);
			return convert;
		}
	}
}
