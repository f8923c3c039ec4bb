/*
 * Keeps the older profile-value API as [Obsolete] static wrappers, so callers get compiler
 * warnings. Each method forwards its file name, key and value or default unchanged to the matching
 * AY_Data getter or setter. Nothing is stored or converted here.
 */
using System;
using SelbeRix.App;
using UnityEngine;
using UnityEngine.UI;
using RalbeVex.Private;
using SelbeRix.Common;
using SimpleJSON;
using SelbeRix.Ads;
using DG.Tweening;
using TMPro;
using SelbeRix.Analytics;
using SelbeRix.Facebook;
using SelbeRix.Utils;

namespace RalbeVex.Public
{
    static public class AY_OldConstructer
    {
        /// <summary>
        /// Returns AY_Data's int for the file and key, or defaultValue (0 unless given).
        /// </summary>
        [Obsolete]
        public static int GetProfileIntValue(string fileName, string key, int defaultValue = 0)
        {
            return AY_Data.GetInt(fileName, key, defaultValue);
        }

        [Obsolete]
        public static float GetProfileFloatValue(string fileName, string key, float defaultValue = 0f)
        {
            return AY_Data.GetFloat(fileName, key, defaultValue);
        }

        [Obsolete]
        public static string GetProfileStringValue(string fileName, string key, string defaultValue = null)
        {
            return AY_Data.GetString(fileName, key, defaultValue);
        }

        [Obsolete]
        public static void SetProfileFloatValue(string fileName, string key, float value)
        {
            AY_Data.SetFloat(fileName, key, value);
        }

        [Obsolete]
        public static void SetProfileIntValue(string fileName, string key, int value)
        {
            AY_Data.SetInt(fileName, key, value);
        }

        /// <summary>
        /// The value parameter defaults to null.
        /// </summary>
        [Obsolete]
        public static void SetProfileStringValue(string fileName, string key, string value = null)
        {
            AY_Data.SetString(fileName, key, value);
        }
    }
}
