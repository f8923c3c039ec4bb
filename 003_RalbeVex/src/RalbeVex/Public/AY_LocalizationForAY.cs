/*
 * Holds the English defaults of the framework's alert texts in one shared object.
 * AY_Utils.OpenAlertDialog takes BtnOK from it when given no OK label, so changing a field or the
 * object changes later alerts.
 */
namespace RalbeVex.Public
{
	/// <summary>
	/// The texts of the framework's own alerts (purchases, restore, redeem, notifications).
	/// </summary>
	public static class AY_LocalizationForAY
	{
		/// <summary>
		/// Each field is a public string with an English default, so a translation can set any
		/// subset and keep the rest.
		/// </summary>
		public class LocalizationInfo
		{
			/// <summary>
			/// Label of the one-button alert's button when the caller passes null for btnOK.
			/// </summary>
			public string BtnOK = "OK";
			public string BtnCancel = "Cancel";

			public string PurchaseArriveTitle = "Purchase Delivered";
			public string PurchaseArriveMsg = "Your earlier purchase has arrived.";
			public string FreePurchaseTitle = "Already Purchased";
			public string FreePurchaseMsg = "You already own this item. Get it again for free?";
			public string FreePurchaseArriveTitle = "Purchase Delivered";
			public string FreePurchaseArriveMsg = "The item you own has been delivered.";

			public string GoogleAddAccountTitle = "Google Account Needed";
			public string GoogleAddAccountMsg = "Please sign in to a Google account to make purchases.";
			public string GoogleAddAccountLogin = "Sign In";

			public string RestoreTitle = "Restore Purchases";
			public string RestoreMsgSuccess = "Your purchases have been restored.";
			public string RestoreMsgNothing = "There are no purchases to restore.";
			public string RestoreMsgFail = "Restoring failed. Please try again later.";
			public string RestoreMsgAccountError = "Please sign in to a Google account to restore purchases.";

			public string RedeemSuccessTitle = "Code Redeemed";
			public string RedeemSuccessMsg = "Your rewards have been added.";
			public string RedeemErrorTitle = "Redeem Failed";
			public string RedeemErrorMsgNet = "Network error. Please check your connection and try again.";
			public string RedeemErrorMsgNullId = "Please enter a code.";

			public string NotifyOpenSettingsTitle = "Notifications Are Off";
			public string NotifyOpenSettingsMsg = "Turn on notifications in the settings to get reminders.";
			public string NotifyOpenSettingsOK = "Settings";
			public string NotifyOpenSettingsCancel = "Not Now";
		}

		/// <summary>
		/// Public and not readonly, so a translated instance can replace it; labels already handed
		/// to an open alert stay as they were.
		/// </summary>
		public static LocalizationInfo localizationInfo = new LocalizationInfo();
	}
}
