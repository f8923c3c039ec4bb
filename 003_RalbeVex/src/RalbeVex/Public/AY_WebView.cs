using SimpleJSON;

namespace RalbeVex.Public
{
	/// <summary>
	/// Web pages shown over the game.
	/// </summary>
	public static class AY_WebView
	{
		/// <summary>
		/// Opens the support page, telling it the app, its version and the device.
		/// </summary>
		public static void ShowSupport()
		{
			JSONNode info = JSONNode.Parse("{}");
			info["aid"] = AY_Data.GetString("appcfg", "aid", string.Empty);
			info["ver"] = AY_Data.GetString("appcfg", "ver", string.Empty);
			info["did"] = AY_Utils.GetDeviceId();
			info["device_model"] = UnityEngine.SystemInfo.deviceModel;
			AY_Android.GetCurrentActivity().CallStatic("ShowSupport", info.ToString());
		}
	}
}
