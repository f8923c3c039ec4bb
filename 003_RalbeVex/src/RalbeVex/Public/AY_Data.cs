using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using RalbeVex.Private;

namespace RalbeVex.Public
{
	/// <summary>
	/// Key/value data by category. A category that was never added is a Persistent one saved under
	/// its own name, made on first use. Getters give the default when the key is missing or its
	/// value does not read as the asked type. Setters keep the value in memory; with saveNow it is
	/// written at once, otherwise every changed category is written when the app is paused.
	/// </summary>
	public static class AY_Data
	{
		private static Dictionary<string, DataClass> dataClasses;

		static AY_Data()
		{
			dataClasses = new Dictionary<string, DataClass>();
		}

		/// <summary>
		/// Adds (or replaces) a category. A Persistent one is read from its file under path, a
		/// Resource one from the TextAsset at path; keys missing from it are taken from defaultData.
		/// </summary>
		public static void AddDataClass(string category, DataType dataType, string path, JSONNode defaultData)
		{
			dataClasses[category] = new DataClass(category, dataType, path, defaultData);
			if (dataType == DataType.Persistent)
			{
				WatchPause();
			}
		}

		public static void AddResourceCategory(string category, string resourcePath)
		{
			AddDataClass(category, DataType.Resource, resourcePath, null);
		}

		public static DataClass GetDataClass(string category)
		{
			DataClass dataClass;
			if (!dataClasses.TryGetValue(category, out dataClass))
			{
				dataClass = new DataClass(category, DataType.Persistent, category, null);
				dataClasses[category] = dataClass;
				WatchPause();
			}
			return dataClass;
		}

		public static int GetInt(string category, string key, int def = 0)
		{
			string text = GetValue(category, key);
			int result;
			if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return def;
		}

		public static float GetFloat(string category, string key, float def = 0f)
		{
			string text = GetValue(category, key);
			float result;
			if (text != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return def;
		}

		/// <summary>
		/// "true" and "1" read as true, "false" and "0" as false (any letter case).
		/// </summary>
		public static bool GetBool(string category, string key, bool def = false)
		{
			string text = GetValue(category, key);
			if (text != null)
			{
				string lower = text.ToLowerInvariant();
				if (lower == "true" || lower == "1")
				{
					return true;
				}
				if (lower == "false" || lower == "0")
				{
					return false;
				}
			}
			return def;
		}

		public static string GetString(string category, string key, string def = null)
		{
			return GetDataClass(category).GetString(key, def);
		}

		/// <summary>
		/// The node under key; it compares equal to null when the key is missing.
		/// </summary>
		public static JSONNode GetJsonNode(string category, string key)
		{
			return GetDataClass(category).GetJsonNode(key);
		}

		/// <summary>
		/// The whole category as one JSON object.
		/// </summary>
		public static JSONNode GetJsonNode(string category)
		{
			return GetDataClass(category).persistentJsonNode;
		}

		/// <summary>
		/// Follows keys down the category's objects, e.g. {"HomeScreen", "Title"} reads
		/// category["HomeScreen"]["Title"]; def when any step is missing.
		/// </summary>
		public static string GetHierarchyString(string category, string def, string[] keys)
		{
			JSONNode node = GetDataClass(category).persistentJsonNode;
			foreach (string key in keys)
			{
				node = node[key];
				if (node == null)
				{
					return def;
				}
			}
			if (node is JSONClass || node is JSONArray)
			{
				return node.ToString();
			}
			return node.Value;
		}

		public static void SetInt(string category, string key, int value, bool saveNow = false)
		{
			JSONNode node = new JSONClass();
			node["v"].AsInt = value;
			GetDataClass(category).SetNode(key, node["v"], saveNow);
		}

		public static void SetFloat(string category, string key, float value, bool saveNow = false)
		{
			JSONNode node = new JSONClass();
			node["v"].AsFloat = value;
			GetDataClass(category).SetNode(key, node["v"], saveNow);
		}

		public static void SetBool(string category, string key, bool value, bool isSaveNow = false)
		{
			SetInt(category, key, value ? 1 : 0, isSaveNow);
		}

		public static void SetString(string category, string key, string value, bool isSaveNow = false)
		{
			GetDataClass(category).SetString(key, value, isSaveNow);
		}

		/// <summary>
		/// Replaces the whole category with node, which must be a JSON object.
		/// </summary>
		public static void SetJsonNode(string category, JSONNode node, bool saveNow = false)
		{
			GetDataClass(category).SetRoot(node, saveNow);
		}

		private static string GetValue(string category, string key)
		{
			JSONNode node = GetDataClass(category).GetJsonNode(key);
			if (node == null)
			{
				return null;
			}
			return node.Value;
		}

		private static void WatchPause()
		{
			AY_Helper.AddOnSystem("ay_data", SaveChanged, 0);
		}

		private static void SaveChanged(bool pauseStatus)
		{
			if (pauseStatus)
			{
				foreach (DataClass dataClass in dataClasses.Values)
				{
					if (dataClass.isDirty)
					{
						dataClass.Save();
					}
				}
			}
		}
	}
}
