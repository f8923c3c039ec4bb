/*
 * Relays purchase and restore tracking calls to the analytics track service, if that service
 * implements IIAPTrack. The service is looked up once in the static constructor; when it does not
 * implement the interface, every method returns without doing anything. Begin and end calls also
 * set and clear AppService.LastCloseTag.
 */
using UnityEngine;
using System.Collections.Generic;
using SelbeRix.Common;
using SelbeRix.Analytics;
using SelbeRix.Utils;
using SelbeRix.App;

namespace RalbeVex.Public
{
    class IAPTracker
    {
        private static IIAPTrack mIAPTrack;
        static IAPTracker()
        {
            // The as-cast gives null rather than throwing, and the null is what turns every method
            // below into a no-op.
            mIAPTrack = GameAnalytics.TrackService as IIAPTrack;
        }

        public static void LogIAPBegin(string itemKey, IDictionary<string, string> itemInfo, IAPMethod iapMethod, string developerPayload = "")
        {
            if (mIAPTrack == null) return;
            // Marks the purchase as in progress until LogIAPEnd clears the tag, so begin and end
            // should be called in pairs.
            AppService.LastCloseTag = "iap";
            mIAPTrack.LogIAPBegin(itemKey, itemInfo, iapMethod, developerPayload);
        }

        public static void LogIAPEnd(string itemKey, IDictionary<string, string> itemInfo, int iapResult, IAPMethod iapMethod, string iapDetail, string failReason = "", string developerPayload = "")
        {
            if (mIAPTrack == null) return;
            AppService.LastCloseTag = string.Empty;
            mIAPTrack.LogIAPEnd(itemKey, itemInfo, iapResult, iapMethod, iapDetail, failReason, developerPayload);
        }

        public static void LogIAPRestoreBegin()
        {
            if (mIAPTrack == null)
                return;
            mIAPTrack.LogIAPRestoreBegin();
        }      
        
        public static void LogIAPRestoreEnd(bool success, string failReason = "")
        {
            if (mIAPTrack == null)
                return; 
            mIAPTrack.LogIAPRestoreEnd(success,failReason);
        }

        public static void LogIAPRestoreDone(string iapKey, bool isAuto,bool isConsumable, string iapDetail)
        {
            if (mIAPTrack == null)
                return;
            mIAPTrack.LogIAPRestoreDone(iapKey, isAuto, isConsumable, iapDetail);
        }
    }
}
