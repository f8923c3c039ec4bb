/*
 * Schedules local notifications through a Java class reached with AndroidJavaClass. Every request
 * is kept in a static dictionary keyed by id, so it can be sent again or cancelled when the enable
 * setting changes. Init loads the stored setting, clears the notifications on show, reads the
 * source the app was opened from, passes it to the game app, and registers a resume handler that
 * repeats these steps. The Add methods store a request and schedule it only while notifications
 * are enabled; SetEnableInternal saves the flag and reschedules or cancels every stored request
 * when it changes. Every native call goes through NotificationClassCallStatic, which creates the
 * Java class lazily and skips the call in the macOS and Windows editors.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;
using Object = UnityEngine.Object;
using SelbeRix.Utils;
using RalbeVex.Private;

namespace RalbeVex.Public
{
	public class AY_Notification
	{
		public const string logTag = "notify";
		private const string NOTIFICATION_SOURCE = "notification_source";

        /// <summary>
        /// Stored in the sys group by SetEnableInternal and read back by Init.
        /// </summary>
        private const string KEY_NOTIFICATION_ENABLE = "notification_enable";

        /// <summary>
        /// Each check tests only &gt; 0, so any positive value counts as enabled, and
        /// SetEnableInternal stores the value as given.
        /// </summary>
        private static int notificationEnable = 1;
		/// <summary>
		/// Kept in memory only; SetEnableInternal and RemoveAllNotifications walk its keys to
		/// reschedule or cancel each request.
		/// </summary>
		private static Dictionary<int, AY_NotificationData> notificationDatas = new Dictionary<int, AY_NotificationData>();
		/// <summary>
		/// Filled by CleanAllNotification from the current activity's GetNotificationSource and
		/// returned by GetOpenSource.
		/// </summary>
		private static string openSource = string.Empty;

		private static String unityNotificationClassName = "com.unity.notification.UnityNotification";
		/// <summary>
		/// Created on the first native call outside the editors; it stays null in the editors, so
		/// native calls there do nothing.
		/// </summary>
		private static AndroidJavaClass unityNotificationClass = null;

		private static Action<bool> tx;
		/// <summary>
		/// IsBusying reports true while any tag maps to true; SetBusyingTag ignores null or empty
		/// tags.
		/// </summary>
		private static Dictionary<string, bool> notifyBusyingTags = new Dictionary<string, bool>();

        public static void Init()
        {
			// A stored value takes priority; the game app's default is used only when nothing has
			// been stored under this key.
			notificationEnable = AY_Data.GetInt("sys", KEY_NOTIFICATION_ENABLE, AY_BaseGameApp.GetNotificationEnabled() ? 1 : 0);

			Action<bool> onPause = null;
			// Acts only on resume (isPause false), reading and reporting the open source again on
			// every return to the foreground.
			onPause = (isPause) =>
				{
					if(!isPause)
					{
						CleanAllNotification();
						if(AY_BaseGameApp.GetInstance() != null)
						{
							AY_BaseGameApp.GetInstance().DealWithNotificationSource(GetOpenSource());
						}
					}
				};
			// Clearing first also refreshes openSource, which the next call passes to the game
			// app.
			CleanAllNotification();
			if(AY_BaseGameApp.GetInstance() != null)
			{
				AY_BaseGameApp.GetInstance().DealWithNotificationSource(GetOpenSource());
			}
			if(onPause != null)
			{
				AY_Helper.AddOnSystem(logTag, onPause, 3);
			}
        }

        public static int GetEnable()
        {
			return notificationEnable;
        }

		/// <summary>
		/// Sets the enable.
		/// </summary>
		/// <param name="isEnable"> 1/0 </param>
		/// <param name="callback"> (int) 1/0 </param>
		public static void SetEnable(int isEnable, Action<int> callback = null)
        {
			// The dialog path is taken only when enabling while the system reports notifications
			// off, because IsRegisterLocalRequestShown always returns 1. OK opens the settings
			// page and sets the flag; cancel leaves the flag unchanged. Either way the callback
			// receives the stored flag.
			if(isEnable > 0)
			{
				if(IsRegisterLocalRequestShown() > 0 && IsLocalRegistered() <= 0)
				{
					AY_Utils.OpenAlertDialogNoBlod(AY_LocalizationForAY.localizationInfo.NotifyOpenSettingsTitle, AY_LocalizationForAY.localizationInfo.NotifyOpenSettingsMsg, AY_LocalizationForAY.localizationInfo.NotifyOpenSettingsOK, AY_LocalizationForAY.localizationInfo.NotifyOpenSettingsCancel, () =>
					{
						OpenNotificationSettings ();

						// The flag is set as soon as the settings page is requested, without
						// checking the system setting again.
						SetEnableInternal (isEnable);
						if(callback != null)
						{
							callback(notificationEnable);
						}
					}, () =>
					{
						if(callback != null)
						{
							callback(notificationEnable);
						}
					});
				}
				else
				{
					SetEnableInternal (isEnable);
					if(callback != null)
					{
						callback(notificationEnable);
					}
				}
			}
			else
			{
				SetEnableInternal (isEnable);
				if(callback != null)
				{
					// The disable path reports the argument as passed, not the stored flag.
					callback(isEnable);
				}
			}
        }

		public static void SetEnableInternal(int isEnable)
        {
			// Returns early when the request has the same sign as the current state. Example: with
			// the flag at 1, a call with 2 neither saves nor reschedules, and a call with 0 does
			// both.
			if((notificationEnable > 0 && isEnable > 0) || (notificationEnable <= 0 && isEnable <= 0))
            {
                return;
            }
            notificationEnable = isEnable;
			AY_Data.SetInt("sys", KEY_NOTIFICATION_ENABLE, notificationEnable, true);

            if (notificationEnable > 0)
            {
                foreach (int iKey in notificationDatas.Keys)
                {
					AY_NotificationData data = notificationDatas[iKey];
					// A request stored without an Android image path uses the plain native call,
					// matching the Add method that created it.
					if(string.IsNullOrEmpty(data.andoridImagePath))
					{
						SetNotification(iKey, data.afterDays, data.hour, data.minute, data.notifyRepeatMode, data.androidTitle, data.androidMessage, data.androidTicker, data.notificationSource);
					}
					else
					{
						SetNotificationWithImage(iKey, data.afterDays, data.hour, data.minute, data.notifyRepeatMode, data.androidTitle, data.androidMessage, data.androidTicker, data.andoridImagePath, data.andoridTextColor, data.andoridTextStrokeColor, data.notificationSource);
					}
                }
            }
            else
            {
                foreach (int iKey in notificationDatas.Keys)
                {
                    CancelAlarm(iKey);
                }
            }
        }

		/// <summary>
		/// Replaces any request stored under the same id. While notifications are disabled the
		/// request is only stored, and SetEnableInternal schedules it later when they are enabled.
		/// The iOS message is stored but not passed to the native call.
		/// </summary>
		public static void AddNotification(string androidTitle, string androidMessage, string androidTicker, string iosMessage, int id, int afterDays, int hour, int minute, NotifyRepeatMode notifyRepeatMode, string notificationSource = "")
        {
			Debugger.LogFormat(logTag, "AddNotification: id:{0} afterDays:{1} hour:{2} minute:{3} notifyRepeatMode:{4}", id, afterDays, hour, minute, notifyRepeatMode);

			AY_NotificationData data = new AY_NotificationData(androidTitle, androidMessage, androidTicker, iosMessage, id, afterDays, hour, minute, notifyRepeatMode, notificationSource);
            notificationDatas[id] = data;
            if (notificationEnable > 0)
            {
				SetNotification(id, afterDays, hour, minute, notifyRepeatMode, androidTitle, androidMessage, androidTicker, notificationSource);
            }
        }

		public static void AddNotificationWithTexture(string androidTitle, string androidMessage, string androidTicker, string androidTextColor, string androidTextStrokeColor, string iosTitle, string iosSubTitle, string iosMessage, Texture2D texture, int id, int afterDays, int hour, int minute, NotifyRepeatMode notifyRepeatMode, string notificationSource = "")
		{
			// The texture becomes a PNG under internal storage, and that one path is used as both
			// the Android image and the iOS attachment.
			string imagePath = SaveImage(texture, id);
			AddNotificationWithImage(androidTitle, androidMessage, androidTicker, imagePath, androidTextColor, androidTextStrokeColor, iosTitle, iosSubTitle, iosMessage, imagePath, id, afterDays, hour, minute, notifyRepeatMode, notificationSource);
		}

		public static void AddNotificationWithImageName(string androidTitle, string androidMessage, string androidTicker, string androidTextColor, string androidTextStrokeColor, string iosTitle, string iosSubTitle, string iosMessage, string imageName, int id, int afterDays, int hour, int minute, NotifyRepeatMode notifyRepeatMode, string notificationSource = "")
		{
			// Android takes the name relative to RalbeVex/UnityNotification; iOS takes the same
			// relative path under StreamingAssets.
			string androidImagePath = string.Format("RalbeVex/UnityNotification/{0}", imageName);
			string iosImagePath = System.IO.Path.Combine(Application.streamingAssetsPath, androidImagePath);
			AddNotificationWithImage(androidTitle, androidMessage, androidTicker, androidImagePath, androidTextColor, androidTextStrokeColor, iosTitle, iosSubTitle, iosMessage, iosImagePath, id, afterDays, hour, minute, notifyRepeatMode, notificationSource);
		}

		/// <summary>
		/// Both image entry points end here. As in AddNotification, the request replaces any with
		/// the same id and is scheduled only while enabled; the iOS fields are stored but not sent.
		/// </summary>
		private static void AddNotificationWithImage(string androidTitle, string androidMessage, string androidTicker, string androidImagePath, string androidTextColor, string androidTextStrokeColor, string iosTitle, string iosSubTitle, string iosMessage, string iosImagePath, int id, int afterDays, int hour, int minute, NotifyRepeatMode notifyRepeatMode, string notificationSource = "")
		{
			AY_NotificationData data = new AY_NotificationData(androidTitle, androidMessage, androidTicker, androidTextColor, androidTextStrokeColor, androidImagePath, iosTitle, iosSubTitle, iosMessage, iosImagePath, id, afterDays, hour, minute, notifyRepeatMode, notificationSource);
			notificationDatas[id] = data;
			if (notificationEnable > 0)
			{
				SetNotificationWithImage(id, afterDays, hour, minute, notifyRepeatMode, androidTitle, androidMessage, androidTicker, androidImagePath, androidTextColor, androidTextStrokeColor, notificationSource);
			}
		}

		public static void RemoveAllNotifications()
        {
            // Each stored id is cancelled natively before the dictionary is cleared, since the ids
            // are needed for the cancel calls.
            foreach (int iKey in notificationDatas.Keys)
            {
                CancelAlarm(iKey);
            }
            notificationDatas.Clear();
        }

        public static void RemoveNotification(int id)
        {
            // The native cancel runs even when no request is stored under the id.
            if (notificationDatas.ContainsKey(id))
            {
                notificationDatas.Remove(id);
            }
            CancelAlarm(id);
        }

		public static void MarkRegisterLocalRequstShown()
		{
		}

		/// <summary>
		/// Always returns 1, so SetEnable's dialog check depends only on IsLocalRegistered.
		/// </summary>
		public static int IsRegisterLocalRequestShown()
		{
			return 1;
		}

		public static int IsLocalRegistered()
		{
			// Maps the system setting to 1 or 0; in the editors AreNotificationsEnabled reports
			// true, so this returns 1.
			if(AreNotificationsEnabled())
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		private static void SetBusyingTag(string tag, bool isBusying)
		{
			if(!string.IsNullOrEmpty(tag))
			{
				notifyBusyingTags[tag] = isBusying;
			}
		}

		public static bool IsBusying()
		{
			return notifyBusyingTags.ContainsValue(true);
		}

		public static void RegisterLocal(Action<int> callback = null)
        {
			// With a null callback nothing happens; otherwise notifications are enabled and 1 is
			// reported.
			if(callback != null)
			{
				SetEnableInternal(1);
				callback(1);
			}
        }

        public static void OpenNotificationSettings()
        {
            _OpenNotificationSettings();
        }

		public static void OpenOverlayPermission()
		{
			_OpenOverlayPermission();
		}

		public static string GetOpenSource()
		{
			return openSource;
		}

		private static string SaveImage(Texture2D texture, int notificationId)
		{
			// One file per notification id, so saving again for an id overwrites its image; the
			// notification folder is created on first use.
			string imageFile = System.IO.Path.Combine(AY_File.GetInternalStoragePath(), string.Format("notification/notification_image_{0}.png", notificationId));
			string path = System.IO.Path.GetDirectoryName(imageFile);
			if (!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
			}
			var bytes = texture.EncodeToPNG();
			System.IO.File.WriteAllBytes(imageFile, bytes);
			return imageFile;
		}

		private static void SetNotification(int id, int afterDays, int hour, int minute, NotifyRepeatMode notifyRepeatMode, string title, string message, string ticker, string notificationSource)
        {
			// Repeat interval in seconds: 86400 for Daily, 2592000 (30 days) for Monthly, and 0
			// for any other mode.
			int repeateTime = 0;
			if(notifyRepeatMode == NotifyRepeatMode.Daily)
			{
				repeateTime = 60 * 60 * 24; // 24.HRS
			}
			else if(notifyRepeatMode == NotifyRepeatMode.Monthly)
			{
				repeateTime = 60 * 60 * 24 * 30; // 30.DAY
			}
			Debugger.LogFormat(logTag, "SetNotificationAndorid: id:{0} afterDays:{1} hour:{2} minute:{3} repeateTime:{4}", id, afterDays, hour, minute, repeateTime);
			NotificationClassCallStatic("SetNotification", id, afterDays, hour, minute, repeateTime, title, message, ticker, notificationSource);
        }

        private static void SetNotificationWithImage(int id, int afterDays, int hour, int minute, NotifyRepeatMode notifyRepeatMode, string title, string message, string ticker, string notificationImage, string textColor, string textStrokeColor, string notificationSource)
        {
			// Same interval rule as SetNotification: 86400, 2592000 or 0 seconds.
			int repeateTime = 0;
			if(notifyRepeatMode == NotifyRepeatMode.Daily)
			{
				repeateTime = 60 * 60 * 24; // 24.HRS
			}
			else if(notifyRepeatMode == NotifyRepeatMode.Monthly)
			{
				repeateTime = 60 * 60 * 24 * 30; // 30.DAY
			}
			Debugger.LogFormat(logTag, "SetNotificationWithImageAndorid: id:{0} afterDays:{1} hour:{2} minute:{3} repeateTime:{4}", id, afterDays, hour, minute, repeateTime);
			NotificationClassCallStatic("SetNotificationWithImage", id, afterDays, hour, minute, repeateTime, title, message, ticker, notificationImage, textColor, textStrokeColor, notificationSource);
        }

        private static void CancelAlarm(int id)
        {
			Debugger.LogFormat(logTag, "CancelAlarm: id:{0}", id);
			NotificationClassCallStatic("CancelNotification", id);
        }

		private static void CleanAllNotification()
		{
			Debugger.LogFormat(logTag, "CleanAllNotification");

			// openSource is refreshed from the activity before the Java class is asked to clear
			// notifications and the intent.
			openSource = AY_Android.GetCurrentActivity().CallStatic<string>("GetNotificationSource");

			NotificationClassCallStatic("CleanAllNotifications");
			NotificationClassCallStatic("ClearIntent");
		}

		private static bool AreNotificationsEnabled()
		{
			// Defaults to true when no Java class is available, as in the editors, so there
			// notifications count as allowed.
			bool isEnable = true;
			if(unityNotificationClass == null)
			{
				if(Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
				{
					unityNotificationClass = new AndroidJavaClass(unityNotificationClassName);
				}
			}
			if(unityNotificationClass != null)
			{
				isEnable = unityNotificationClass.CallStatic<bool>("AreNotificationsEnabled");
			}
			return isEnable;
		}

		private static void _OpenSettings()
		{
			NotificationClassCallStatic("OpenSettings");
		}

		private static void _OpenNotificationSettings()
		{
			NotificationClassCallStatic("OpenNotificationSettings");
		}

		private static void _OpenOverlayPermission()
		{
			// In the editors the request is dropped before it reaches NotificationClassCallStatic.
			if(Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
			{
				NotificationClassCallStatic("OpenOverlayPermission");
			}
		}

		/// <summary>
		/// The params array is forwarded as the Java call's arguments; outside the editors the
		/// class is created on the first call and reused after that.
		/// </summary>
		private static void NotificationClassCallStatic(string methodName, params object[] args)
		{
			if(unityNotificationClass == null)
			{
				if(Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
				{
					unityNotificationClass = new AndroidJavaClass(unityNotificationClassName);
				}
				else
				{
					Debugger.Log(logTag, "SetNotification would not show a notification in editor");
				}
			}
			if(unityNotificationClass != null)
			{
				unityNotificationClass.CallStatic(methodName, args);
			}
		}
    }

	/// <summary>
	/// Snapshot of one request, read-only from outside, kept so the same arguments can be sent
	/// again when notifications are re-enabled.
	/// </summary>
	internal class AY_NotificationData
	{
		public int notificationId { get; private set; }
		public string androidTitle { get; private set; }
		public string androidMessage { get; private set; }
		public string androidTicker { get; private set; }
		public string andoridImagePath { get; private set; }
		public string andoridTextColor { get; private set; }
		public string andoridTextStrokeColor { get; private set; }
		public string iosTitle { get; private set; }
		public string iosSubTitle { get; private set; }
		public string iosMessage { get; private set; }
		public string iosAttachmentPath { get; private set; }
		public int afterDays { get; private set; }
		public int hour { get; private set; }
		public int minute { get; private set; }
		public NotifyRepeatMode notifyRepeatMode { get; private set; }
		public string notificationSource { get; private set; }
		public DateTime generateDate { get; private set; }

		/// <summary>
		/// Plain request: null Android texts and a null iOS message become empty strings, and the
		/// image fields stay null, which is how SetEnableInternal picks the call without an image.
		/// </summary>
		public AY_NotificationData(string mAndroidTitle, string mAndroidMessage, string mAndroidTicker, string miOSMessage, int mId, int mAfterDays, int mHour, int mMinute, NotifyRepeatMode mNotifyRepeatMode, string mNotificationSource) // system-notification on android or ios
		{
			notificationId = mId;
			androidTitle = mAndroidTitle == null ? string.Empty : mAndroidTitle;
			androidMessage = mAndroidMessage == null ? string.Empty : mAndroidMessage;
			androidTicker = mAndroidTicker == null ? string.Empty : mAndroidTicker;
			iosMessage = miOSMessage == null ? string.Empty : miOSMessage;
			afterDays = mAfterDays;
			hour = mHour;
			minute = mMinute;
			notifyRepeatMode = mNotifyRepeatMode;
			notificationSource = mNotificationSource;
			generateDate = DateTime.Now;
		}

		/// <summary>
		/// Image request: only the three Android texts are changed from null to empty; the color,
		/// image and iOS fields are stored as passed.
		/// </summary>
		public AY_NotificationData(string mAndroidTitle, string mAndroidMessage, string mAndroidTicker, string mAndroidTextColor, string mAndroidTextStrokeColor, string mAndroidImagePath, string miOSTitle, string miOSSubTitle, string miOSMessage, string miOSAttachmentPath, int mId, int mAfterDays, int mHour, int mMinute, NotifyRepeatMode mNotifyRepeatMode, string mNotificationSource) // unity-notification with image on android and all-platform
		{
			notificationId = mId;
			androidTitle = mAndroidTitle == null ? string.Empty : mAndroidTitle;
			androidMessage = mAndroidMessage == null ? string.Empty : mAndroidMessage;
			androidTicker = mAndroidTicker == null ? string.Empty : mAndroidTicker;
			andoridImagePath = mAndroidImagePath;
			andoridTextColor = mAndroidTextColor;
			andoridTextStrokeColor = mAndroidTextStrokeColor;
			iosTitle = miOSTitle;
			iosSubTitle = miOSSubTitle;
			iosMessage = miOSMessage;
			iosAttachmentPath = miOSAttachmentPath;
			afterDays = mAfterDays;
			hour = mHour;
			minute = mMinute;
			notifyRepeatMode = mNotifyRepeatMode;
			notificationSource = mNotificationSource;
			generateDate = DateTime.Now;
		}
	}
}
