// Stands in for the support web page the phone opens: the request is handed to the activity and
// written to the log under the tag "webview".
using SimpleJSON;
using SelbeRix.Utils;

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
			Debugger.Log("webview", "ShowSupport " + info.ToString());
			AY_Android.GetCurrentActivity().CallStatic("ShowSupport", info.ToString());
		}
	}
}
