using System;
using SelbeRix.IAP;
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
		/// Starts the items, the store (which then delivers purchases left undelivered), the mail
		/// and the notifications.
		/// </summary>
		public static void Init()
		{
			IAPService.Init(true);
			AY_ItemMgr.Init();
			AY_IAPMgr.Init();
			AY_Mail.Init();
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
		/// Opens the game's page in the store for rating.
		/// </summary>
		public static void RateApp()
		{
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
