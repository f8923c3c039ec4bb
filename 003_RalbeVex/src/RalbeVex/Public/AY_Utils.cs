using System;
using System.Collections;
using UnityEngine;
using SYVORIX.UIFrame;

namespace RalbeVex.Public
{
	/// <summary>
	/// Device facts, UTC second helpers and alert dialogs.
	/// Target types: 1 App Store (iOS), 2 Google Play (Android), 0 anything else.
	/// Device types: 1 phone, 2 tablet (a screen less than 1.6 times as long as it is wide).
	/// </summary>
	public static class AY_Utils
	{
		public const string ALERT_DIALOG = "AY_AlertDialog";

		private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static bool isEditor()
		{
			return Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor;
		}

		public static int GetTargetType()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return 1;
			}
			if (Application.platform == RuntimePlatform.Android)
			{
				return 2;
			}
			return 0;
		}

		public static int GetDeviceType()
		{
			float longSide = Mathf.Max(Screen.width, Screen.height);
			float shortSide = Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
			return longSide / shortSide < 1.6f ? 2 : 1;
		}

		public static string GetDeviceId()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC, now.
		/// </summary>
		public static int GetUtcDtSec()
		{
			return GetUtcDtSec(DateTime.UtcNow);
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC of dt; a dt that is not UTC is taken as local time.
		/// </summary>
		public static int GetUtcDtSec(DateTime dt)
		{
			DateTime utc = dt.Kind == DateTimeKind.Utc ? dt : dt.ToUniversalTime();
			return (int)(utc - epoch).TotalSeconds;
		}

		/// <summary>
		/// The local time of seconds since 1970-01-01 UTC (the reverse of GetUtcDtSec).
		/// </summary>
		public static DateTime GetReadableTime(int utcSec)
		{
			return epoch.AddSeconds(utcSec).ToLocalTime();
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC of today's 00:00 UTC.
		/// </summary>
		public static int GetTodayFirstUtcSec()
		{
			return GetUtcDtSec(DateTime.UtcNow.Date);
		}

		public static void OpenAlertDialog(string title, string message, string btnOK = null, Action onOK = null)
		{
			ShowAlert(title, message, new string[] { btnOK ?? AY_LocalizationForAY.localizationInfo.BtnOK }, new Action[] { onOK });
		}

		public static void OpenAlertDialog(string title, string message, string btnOK, string btnCancel, Action onOK, Action onCancel)
		{
			ShowAlert(title, message, new string[] { btnOK, btnCancel }, new Action[] { onOK, onCancel });
		}

		public static void OpenAlertDialog(string title, string message, string btn1, string btn2, string btn3, Action on1, Action on2, Action on3)
		{
			ShowAlert(title, message, new string[] { btn1, btn2, btn3 }, new Action[] { on1, on2, on3 });
		}

		/// <summary>
		/// The same two-button alert; the alert dialog shows every title alike.
		/// </summary>
		public static void OpenAlertDialogNoBlod(string title, string message, string btnOK, string btnCancel, Action onOK, Action onCancel)
		{
			ShowAlert(title, message, new string[] { btnOK, btnCancel }, new Action[] { onOK, onCancel });
		}

		/// <summary>
		/// Opens the alert dialog over the open views. Buttons with an empty label are not shown.
		/// Each button closes the alert, then runs its action. Without a view manager in the scene
		/// no alert can be shown: it is logged and no action runs.
		/// </summary>
		private static void ShowAlert(string title, string message, string[] labels, Action[] actions)
		{
			Debug.Log("AY_Utils alert: " + title + " / " + message);
			if (AY_ViewManager.main == null)
			{
				Debug.LogWarning("AY_Utils: no view manager, the alert is not shown");
				return;
			}
			Hashtable args = new Hashtable();
			args["title"] = title;
			args["message"] = message;
			args["labels"] = labels;
			args["actions"] = actions;
			AY_ViewManager.main.PopupDialog(ALERT_DIALOG, AY_EffectType.None, args);
		}
	}
}
