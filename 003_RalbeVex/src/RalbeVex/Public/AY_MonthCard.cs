/*
 * Tracks purchased month cards and turns each card's daily reward into mail. A static constructor
 * loads the card list from a JSON file, or starts with an empty list, and later asks AY_Mail to
 * refresh the month-card mail list after a realtime delay of 10. PurchaseMonthCard refuses a
 * purchase while another is in flight, or while a card with the same key is unfinished, and hands
 * off to AY_IAPMgr; a result of 0 triggers another mail refresh. DeliverMonthCardPurchase records
 * a card, and GenerateRewardMail gathers the pending daily mails of every card, saving the file
 * whenever any mail was produced.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;
using SelbeRix.Utils;
using RalbeVex.Private;

namespace RalbeVex.Public
{
	public class AY_MonthCard
	{
		private const string monthCardDatasFile = "ay_monthcard_datas.json";

		private static AY_MonthCardDatas monthCardDatas;
		/// <summary>
		/// Set for the whole time between handing the purchase to AY_IAPMgr and its callback.
		/// </summary>
		private static bool purchaseBusying = false;

		static AY_MonthCard()
		{
			string fileData = AY_File.ReadFromFile(monthCardDatasFile);
			if(!string.IsNullOrEmpty(fileData))
			{
				// Whether loaded or newly created, InitDatas below guarantees a non-null card list
				// for every other method.
				monthCardDatas = JsonUtility.FromJson<AY_MonthCardDatas>(fileData);
			}
			else
			{
				monthCardDatas = new AY_MonthCardDatas();
			}
			monthCardDatas.InitDatas();

			AY_Helper.PerformWithDelayRealtime(10, () =>
			{
				AY_Mail.UpdateMonthCardMailList(true);
			});
		}

		public AY_MonthCard()
		{
		}
			
		public static void PurchaseMonthCard(string iapKey, Action<int> callback, string developerPayload = "")
		{
			// Only one purchase may be in flight; a second call reports 3 and leaves the busy flag
			// as it is.
			if(purchaseBusying)
			{
				if(callback != null)
				{
					callback(3);
				}
				return;
			}

			// A card with the same key whose reward days are not all collected blocks another
			// purchase, reported as 6.
			if(HasEffectlyMonthCard(iapKey))
			{
				if(callback != null)
				{
					callback(6);
				}
				return;
			}

			purchaseBusying = true;
			Action<int> _callback = new Action<int>((ret) =>
				{
					// The flag is cleared before the caller's callback runs, so the caller may
					// start another purchase from inside it.
					purchaseBusying = false;
					if(callback != null)
					{
						callback(ret);
					}

					if(ret == 0)
					{
						AY_Mail.UpdateMonthCardMailList(true);
					}
				});

			AY_IAPMgr.Purchase(iapKey, _callback, developerPayload);
		}

		/// <summary>
		/// Appends a new record even if one with the same key exists, then writes the whole list to
		/// the file at once.
		/// </summary>
		public static void DeliverMonthCardPurchase(string iapKey, string purchaseTime, string varName, int varValue, int effectPeriod)
		{
			AY_MonthCardData monthCardData = new AY_MonthCardData(iapKey, purchaseTime, varName, varValue, effectPeriod);
			monthCardDatas.monthCardDatasList.Add(monthCardData);
			SaveMonthCardDatas();
		}

		public static int GetRewardRemainDays(string iapKey)
		{
			// Uses the first unfinished card with the key; a key that has no card, or only
			// finished cards, gives 0.
			foreach(AY_MonthCardData monthCardData in monthCardDatas.monthCardDatasList)
			{
				if(monthCardData.iapKey.Equals(iapKey) && !monthCardData.AllRewardCompleted())
				{
					return monthCardData.RewardRemainDays();
				}
			}
			return 0;
		}

		// -- internal method --

		internal static List<AY_MailData> GenerateRewardMail()
		{
			List<AY_MailData> mailList = new List<AY_MailData>();
			foreach(AY_MonthCardData monthCardData in monthCardDatas.monthCardDatasList)
			{
				List<AY_MailData> tmpList = monthCardData.GenerateRewardMail();
				foreach(AY_MailData aYMailData in tmpList)
				{
					mailList.Add(aYMailData);
				}
			}

			// Each card's GenerateRewardMail advances its lastGainDateSec, so the file is
			// rewritten to keep the days already mailed from being mailed again after a restart.
			if(mailList.Count > 0)
			{
				SaveMonthCardDatas();
			}

			return mailList;
		}

		// -- private method --

		private static bool HasEffectlyMonthCard(string iapKey)
		{
			foreach(AY_MonthCardData monthCardData in monthCardDatas.monthCardDatasList)
			{
				if(monthCardData.iapKey.Equals(iapKey) && !monthCardData.AllRewardCompleted())
				{
					return true;
				}
			}
			return false;
		}

		private static void SaveMonthCardDatas()
		{
			string fileData = JsonUtility.ToJson(monthCardDatas);
			Debugger.Log("mail", "SaveMonthCardDatas: " + fileData);
			AY_File.WriteToFile(monthCardDatasFile, fileData, true);
		}
	}

	[System.Serializable]
	public class AY_MonthCardDatas
	{
		public List<AY_MonthCardData> monthCardDatasList;

		public void InitDatas()
		{
			if(monthCardDatasList == null)
			{
				monthCardDatasList = new List<AY_MonthCardData>();
			}
		}
	}

	[System.Serializable]
	public class AY_MonthCardData
	{
		public string iapKey;
		public string purchaseTime;
		public string varName;
		public int varValue;
		/// <summary>
		/// Start of the purchase day in the seconds form of AY_Utils.GetUtcDtSec; the term covers
		/// effectPeriodDays days starting on that day.
		/// </summary>
		public int effectDateSec;
		public int effectPeriodDays;
		/// <summary>
		/// Seconds of the most recently mailed reward day; 0, or any value before effectDateSec,
		/// means nothing has been collected yet.
		/// </summary>
		public int lastGainDateSec;
		/// <summary>
		/// gainHour and gainMinute give the time of day at which each day's reward becomes due; the
		/// constructor sets midnight.
		/// </summary>
		public int gainHour;
		public int gainMinute;

		public AY_MonthCardData(string _iapKey, string _purchaseTime, string _varName, int _varValue, int _effectPeriod)
		{
			iapKey = _iapKey;
			purchaseTime = _purchaseTime;
			varName = _varName;
			varValue = _varValue;
			effectPeriodDays = _effectPeriod;
			effectDateSec = AY_Utils.GetUtcDtSec(DateTime.Now.Date); // today begin
			gainHour = 0;
			gainMinute = 0;
		}

		// -- mail --

		public List<AY_MailData> GenerateRewardMail()
		{
			List<AY_MailData> mailList = new List<AY_MailData>();
			// A value from before the term counts as never collected, so generation starts again
			// from the first term day.
			if(lastGainDateSec < effectDateSec)
			{
				lastGainDateSec = 0;
			}
			// The first pending reward time is the term start plus the gain time when nothing is
			// collected, otherwise the day after the last collected day plus the gain time.
			// Example: a term starting on day D with D+2 collected starts at D+3.
			DateTime posyDt = lastGainDateSec == 0 ? AY_Utils.GetReadableTime(effectDateSec).Add(new TimeSpan(gainHour, gainMinute, 0)) : AY_Utils.GetReadableTime(lastGainDateSec).AddDays(1).Add(new TimeSpan(gainHour, gainMinute, 0));
			DateTime negtiveDt = GetLastRewardDateTime();
			// Emits one mail per day until it passes the due time of the last term day or the
			// current time, whichever comes first. A start already past either bound produces no
			// mail.
			for(DateTime dt=posyDt; dt <= negtiveDt && dt <= DateTime.Now; dt=dt.AddDays(1))
			{
				lastGainDateSec = AY_Utils.GetUtcDtSec(dt.Date); // mail date
				// The title joins the card key and the day's seconds, so each day of each card
				// gets its own title.
				string mailTitle = string.Format("{0}.{1}", iapKey, lastGainDateSec);
				string mailMsg = string.Empty;
				string expireTime = dt.ToString();
				// The reward is a JSON array whose first element is a get_item action carrying the
				// card's item name and daily amount. This is the same shape that DealRedeemAction
				// in AY_Redeem consumes.
				JSONNode rewardItems = JSONNode.Parse("[]");
				rewardItems[0]["action"] = "get_item";
				rewardItems[0]["item_name"] = varName;
				rewardItems[0]["value"].AsInt = varValue;
				int createDateSec = AY_Utils.GetUtcDtSec(dt);
				AY_MailData mailData = new AY_MailData(MailSource.MonthCard, string.Empty, mailTitle, mailMsg, expireTime, rewardItems.ToString(), createDateSec);
				mailList.Add(mailData);
			}
			return mailList;
		}

		/// <summary>
		/// True once the last collected day reaches the last term day. Example: a 30-day term
		/// starting on day D is complete when lastGainDateSec is at least the seconds of D+29.
		/// </summary>
		public bool AllRewardCompleted()
		{
			return lastGainDateSec >= AY_Utils.GetUtcDtSec(GetLastRewardDate());
		}

		public int RewardRemainDays()
		{
			// Whole days from the last collected day to the last term day. Example: a 30-day term
			// with days 1 to 10 collected gives 29 - 9 = 20, and with none collected 30.
			return (GetLastRewardDate() - (lastGainDateSec < effectDateSec ? AY_Utils.GetReadableTime(effectDateSec).AddDays(-1) : AY_Utils.GetReadableTime(lastGainDateSec))).Days;
		}

		/// <summary>
		/// Due time of the final reward: the last term day plus the gain time, which is the upper
		/// bound of the loop in GenerateRewardMail.
		/// </summary>
		private DateTime GetLastRewardDateTime()
		{
			return GetLastRewardDate().Add(new TimeSpan(gainHour, gainMinute, 0));
		}

		/// <summary>
		/// A period of 1 makes the start day the last day; a period of 0 gives the day before the
		/// start, so no reward falls inside the term.
		/// </summary>
		private DateTime GetLastRewardDate()
		{
			return AY_Utils.GetReadableTime(effectDateSec).AddDays(effectPeriodDays - 1);
		}
	}
}
