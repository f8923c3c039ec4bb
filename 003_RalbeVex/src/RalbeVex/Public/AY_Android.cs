using UnityEngine;

namespace RalbeVex.Public
{
	/// <summary>
	/// Calls into the game's Android activity.
	/// </summary>
	public static class AY_Android
	{
		private const string ActivityClassName = "com.unity3d.player.UnityPlayerActivity";

		/// <summary>
		/// The game's activity class, whose static methods the framework calls.
		/// </summary>
		public static AndroidJavaObject GetCurrentActivity()
		{
			return new AndroidJavaClass(ActivityClassName);
		}

		/// <summary>
		/// Opens the system screen for adding a Google account.
		/// </summary>
		public static void GotoAddGoogleAccount()
		{
			GetCurrentActivity().CallStatic("GotoAddGoogleAccount");
		}
	}
}
