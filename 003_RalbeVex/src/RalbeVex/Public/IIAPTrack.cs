using System.Collections.Generic;

namespace RalbeVex.Public
{
	/// <summary>
	/// Purchase analytics: what the track service reports about purchases and restores.
	/// </summary>
	public interface IIAPTrack
	{
		void LogIAPBegin(string itemKey, IDictionary<string, string> itemInfo, IAPMethod iapMethod, string developerPayload);

		void LogIAPEnd(string itemKey, IDictionary<string, string> itemInfo, int iapResult, IAPMethod iapMethod, string iapDetail, string failReason, string developerPayload);

		void LogIAPRestoreBegin();

		void LogIAPRestoreEnd(bool success, string failReason);

		void LogIAPRestoreDone(string iapKey, bool isAuto, bool isConsumable, string iapDetail);
	}
}
