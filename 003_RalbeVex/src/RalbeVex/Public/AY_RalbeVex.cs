using System;
using SelbeRix.IAP;
using SelbeRix.Utils;
using RalbeVex.Private;

namespace RalbeVex.Public
{
	/// <summary>
	/// The framework's entry: Init starts its parts, and the app asks it about the back key,
	/// store rating and the keyboard.
	/// </summary>
	public static class AY_RalbeVex
	{
		/// <summary>
		/// Reads the app's parameters (when and how often interstitials show), then starts the
		/// items, the store (which then delivers purchases left undelivered) and the
		/// notifications; the mail starts with its service (MailService.Init).
		/// </summary>
		public static void Init()
		{
			AY_Data.AddResourceCategory("appparams", "Data/appparams");
			IAPService.Init(true);
			AY_ItemMgr.Init();
			AY_IAPMgr.Init();
			AY_Notification.Init();
		}

		/// <summary>
		/// True when the framework took the back key itself; it keeps no screens of its own, so
		/// the key goes to the app's views.
		/// </summary>
		public static bool OnAndroidBack()
		{
			return false;
		}

		/// <summary>
		/// Opens the game's page in the store for rating; the store is not part of the game, so the
		/// request is also written to the log under the tag "rate".
		/// </summary>
		public static void RateApp()
		{
			Debugger.Log("rate", "RateApp " + AY_Data.GetString("appcfg", "aid", string.Empty));
			AY_Android.GetCurrentActivity().CallStatic("RateApp", AY_Data.GetString("appcfg", "aid", string.Empty));
		}

		/// <summary>
		/// After delay seconds, calls back with the height in pixels of the on-screen keyboard
		/// (0 when it is hidden).
		/// </summary>
		public static void GetKeyboardHeight(Action<float> callback, float delay)
		{
			AY_Helper.PerformWithDelay(delay, () =>
			{
				if (callback != null)
				{
					callback(AY_Android.GetCurrentActivity().CallStatic<int>("GetKeyboardHeight"));
				}
			}, 1);
		}
	}
}
