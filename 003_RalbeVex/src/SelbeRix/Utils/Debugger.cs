/*
 * Writes tagged lines to the Unity console as "[tag] message", gating each one on a per-tag switch
 * kept in one static dictionary. Log and LogFormat go to Debug.Log and LogError to Debug.LogError;
 * a later SetLogEnable for the same tag replaces the earlier switch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SelbeRix.Utils
{
    /// <summary>
    /// Logging by tag. Every tag logs until SetLogEnable switches it off.
    /// </summary>
    public static class Debugger
    {
        private static readonly Dictionary<string, bool> logEnabled = new Dictionary<string, bool>();

        public static void SetLogEnable(string tag, bool enable)
        {
            logEnabled[tag] = enable;
        }

        public static bool IsLogEnabled(string tag)
        {
            bool enable;
            // A tag never passed to SetLogEnable is missing from the dictionary, so TryGetValue
            // fails and the check gives true.
            return !logEnabled.TryGetValue(tag, out enable) || enable;
        }

        public static void Log(string tag, string message)
        {
            if (IsLogEnabled(tag))
            {
                Debug.Log("[" + tag + "] " + message);
            }
        }

        public static void LogFormat(string tag, string format, params object[] args)
        {
            if (IsLogEnabled(tag))
            {
                // string.Format runs only after the check, so a switched-off tag costs no
                // formatting.
                Debug.Log("[" + tag + "] " + string.Format(format, args));
            }
        }

        public static void LogError(string tag, string message)
        {
            if (IsLogEnabled(tag))
            {
                Debug.LogError("[" + tag + "] " + message);
            }
        }
    }
}
