// The game's analytics client. The analytics server is not part of the game, so each event is
// written with its parameters to the log under the tag "gta", which GameApp switches on in debug
// builds.
using System.Collections.Generic;
using System.Linq;
using RalbeVex.Public;
using SelbeRix.Common;
using SelbeRix.Utils;

namespace SelbeRix.Analytics.GTA
{
    /// <summary>
    /// Implements both IAdsTrack and IIAPTrack, so an instance passes either cast that the SDK
    /// parts make on GameAnalytics.TrackService.
    /// </summary>
    public class GTAService : IAdsTrack, IIAPTrack
    {
        /// <summary>
        /// Public so the tag can be switched with Debugger.SetLogEnable, which gates every line
        /// written here.
        /// </summary>
        public const string logTag = "gta";

        public void LogEvent(string eventName, IDictionary<ParamKey, string> param)
        {
            // ParamKey keys are written by member name, so ParamKey.LEVEL with "3" becomes
            // LEVEL=3; a null param prints as "{}".
            Write(eventName, ByName(param));
        }

        public void LogLevelBegin(IDictionary<ParamKey, string> param)
        {
            LogEvent("level_begin", param);
        }

        public void LogLevelEnd(int result, IDictionary<ParamKey, string> param)
        {
            // The result goes before the caller's parameters: result 1 with LEVEL "5" writes
            // "level_end {result=1, LEVEL=5}".
            Write("level_end", Params("result", result).Concat(ByName(param)));
        }

        public void LogItemGot(string itemId, int count, int source)
        {
            // Every value reaches the log as text, so a count of 2 and a source of 1 print as
            // item_num=2, source=1.
            Write("item_got", Params("item_id", itemId, "item_num", count, "source", source));
        }

        public void LogAppOpenByNotify(string notifyId, string category)
        {
            Write("app_open_by_notify", Params("notify_id", notifyId, "category", category));
        }

        public void LogQuestionnaireBegin()
        {
            // A null list writes the event with empty braces: "questionnaire_begin {}".
            Write("questionnaire_begin", null);
        }

        public void LogQuestionnaireItem(int questionIndex, int selectIndex)
        {
            Write("questionnaire_item", Params("question", questionIndex, "select", selectIndex));
        }

        public void LogQuestionnaireEnd(string eventType, int mandatorypart, int questionstatus)
        {
            Write("questionnaire_end", Params("type", eventType, "mandatorypart", mandatorypart, "questionstatus", questionstatus));
        }

        public void LogRate(string fromView, string fromButton)
        {
            Write("rate", Params("view", fromView, "button", fromButton));
        }

        public void LogRateStar(int level, int star, string fromButton)
        {
            Write("rate_star", Params("level", level, "star", star, "button", fromButton));
        }

        public void LogAdShown(string adType, string adProvider, string adTag, bool isLastAdFailed)
        {
            // Convert.ToString writes the bools as "True" or "False".
            Write("ad_shown", Params("ad_type", adType, "provider", adProvider, "tag", adTag, "last_failed", isLastAdFailed));
        }

        public void LogAdClick(string adType, string adProvider, string adTag, bool isLastAdFailed)
        {
            Write("ad_click", Params("ad_type", adType, "provider", adProvider, "tag", adTag, "last_failed", isLastAdFailed));
        }

        public void LogAdClosed(string adType, string adProvider, string adTag, bool rewarded, bool isLastAdFailed)
        {
            Write("ad_closed", Params("ad_type", adType, "provider", adProvider, "tag", adTag, "rewarded", rewarded, "last_failed", isLastAdFailed));
        }

        public void LogIAPBegin(string itemKey, IDictionary<string, string> itemInfo, IAPMethod iapMethod, string developerPayload)
        {
            // The method is written by its enum name; the itemInfo pairs follow the fixed ones,
            // and a null itemInfo adds nothing.
            Write("iap_begin", Params("item", itemKey, "method", iapMethod, "payload", developerPayload).Concat(Info(itemInfo)));
        }

        public void LogIAPEnd(string itemKey, IDictionary<string, string> itemInfo, int iapResult, IAPMethod iapMethod, string iapDetail, string failReason, string developerPayload)
        {
            Write("iap_end", Params("item", itemKey, "result", iapResult, "method", iapMethod, "detail", iapDetail, "fail_reason", failReason, "payload", developerPayload).Concat(Info(itemInfo)));
        }

        public void LogIAPRestoreBegin()
        {
            Write("iap_restore_begin", null);
        }

        public void LogIAPRestoreEnd(bool success, string failReason)
        {
            Write("iap_restore_end", Params("success", success, "fail_reason", failReason));
        }

        public void LogIAPRestoreDone(string iapKey, bool isAuto, bool isConsumable, string iapDetail)
        {
            Write("iap_restore_done", Params("item", iapKey, "auto", isAuto, "consumable", isConsumable, "detail", iapDetail));
        }

        private static IEnumerable<KeyValuePair<string, string>> Info(IDictionary<string, string> itemInfo)
        {
            // An empty sequence in place of null lets the callers Concat without a check.
            return itemInfo == null ? Enumerable.Empty<KeyValuePair<string, string>>() : itemInfo;
        }

        private static IEnumerable<KeyValuePair<string, string>> ByName(IDictionary<ParamKey, string> param)
        {
            // The pairs are converted lazily, only when Write joins them.
            return param == null ? null : param.Select(kv => new KeyValuePair<string, string>(kv.Key.ToString(), kv.Value));
        }

        private static IEnumerable<KeyValuePair<string, string>> Params(params object[] keysAndValues)
        {
            // Keys and values alternate; the i + 1 < Length test drops an unpaired last key, so
            // ("a", 1, "b") yields only a=1.
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                // Each key must be a string or the cast throws; a null value becomes an empty
                // string.
                yield return new KeyValuePair<string, string>((string)keysAndValues[i], System.Convert.ToString(keysAndValues[i + 1]));
            }
        }

        private static void Write(string eventName, IEnumerable<KeyValuePair<string, string>> param)
        {
            // LogRate("Home", "Ok") ends here as "rate {view=Home, button=Ok}", logged with the
            // "[gta] " prefix; the text is built before the tag is checked.
            string text = param == null ? "" : string.Join(", ", param.Select(kv => kv.Key + "=" + kv.Value));
            Debugger.Log(logTag, eventName + " {" + text + "}");
        }
    }
}
