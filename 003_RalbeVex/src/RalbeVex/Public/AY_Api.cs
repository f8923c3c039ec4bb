// The client of the game's progress server, which keeps each Facebook user's progress values
// (Level, StarCount, chest ids) so that another device can pick them up. That server is not part
// of the game: this client stands in for it by keeping the records per user id in the file
// fb_progress.json under the app's data folder, and answers in the next frame as a request would.
using System;
using System.Collections.Generic;
using SimpleJSON;
using SelbeRix.Utils;
using RalbeVex.Private;

namespace RalbeVex.Public
{
	public static class AY_Api
	{
		private const string logTag = "api";
		private const string recordsFile = "fb_progress.json";

		/// <summary>
		/// Calls back with {"response":{userId:{key:value,...},...}} holding the asked keys each
		/// user has; users and keys with no record are left out.
		/// </summary>
		public static void GetFBData(List<string> userIds, List<string> keys, Action<string> callback)
		{
			JSONNode records = AY_File.ReadFromFile(recordsFile).GetJsonMap();
			JSONNode reply = JSONNode.Parse("{\"response\":{}}");
			foreach (string userId in userIds)
			{
				if (records[userId] == null)
				{
					continue;
				}
				foreach (string key in keys)
				{
					if (records[userId][key] != null)
					{
						reply["response"][userId][key] = records[userId][key].Value;
					}
				}
			}
			string text = reply.ToString();
			Debugger.Log(logTag, "GetFBData: " + text);
			AY_Helper.PerformWithDelay(0f, () =>
			{
				if (callback != null)
				{
					callback(text);
				}
			}, 1);
		}

		/// <summary>
		/// Stores the values under the user's record; tag and the local-values note are logged
		/// with the request.
		/// </summary>
		public static void SetFBData(string userId, Dictionary<string, string> data, string tag, string localValues)
		{
			if (string.IsNullOrEmpty(userId) || data == null)
			{
				return;
			}
			Debugger.Log(logTag, "SetFBData " + tag + " " + userId + " " + localValues);
			JSONNode records = AY_File.ReadFromFile(recordsFile).GetJsonMap();
			foreach (KeyValuePair<string, string> pair in data)
			{
				records[userId][pair.Key] = pair.Value;
			}
			AY_File.WriteToFile(recordsFile, records.ToString(), true);
		}
	}
}
