using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;

namespace RalbeVex.Public
{
	/// <summary>
	/// One category of AY_Data: a JSON object of key/value data. A Persistent category is read
	/// from its file in the app's storage when created and written back by Save; a Resource
	/// category is read from a Resources TextAsset and changes to it are kept in memory only.
	/// </summary>
	public class DataClass
	{
		private const string DataFolder = "ay_data/";

		public string category { get; private set; }
		public DataType dataType { get; private set; }
		public string path { get; private set; }

		/// <summary>
		/// The category's data; changes made through it are saved with the next Save.
		/// </summary>
		public JSONNode persistentJsonNode;

		public bool isDirty { get; private set; }

		public DataClass(string category, DataType dataType, string path, JSONNode defaultData)
		{
			this.category = category;
			this.dataType = dataType;
			this.path = string.IsNullOrEmpty(path) ? category : path;

			string text = dataType == DataType.Persistent ? AY_File.ReadFromFile(DataFolder + this.path + ".json") : AY_File.ReadFromResources(this.path);
			persistentJsonNode = ParseObject(text);

			if (defaultData != null)
			{
				foreach (string key in defaultData.Keys)
				{
					if (persistentJsonNode[key] == null)
					{
						persistentJsonNode[key] = defaultData[key];
					}
				}
			}
		}

		public string[] GetAllKeys()
		{
			return persistentJsonNode.Keys.ToArray();
		}

		/// <summary>
		/// The node under key; it compares equal to null when the key is missing.
		/// </summary>
		public JSONNode GetJsonNode(string key)
		{
			return persistentJsonNode[key];
		}

		/// <summary>
		/// The text of a value, the JSON text of an object or array, or def when the key is missing.
		/// </summary>
		public string GetString(string key, string def = null)
		{
			JSONNode node = persistentJsonNode[key];
			if (node == null)
			{
				return def;
			}
			if (node is JSONClass || node is JSONArray)
			{
				return node.ToString();
			}
			return node.Value;
		}

		public void SetString(string key, string value, bool saveNow = false)
		{
			persistentJsonNode[key] = value;
			Changed(saveNow);
		}

		internal void SetNode(string key, JSONNode value, bool saveNow)
		{
			persistentJsonNode[key] = value;
			Changed(saveNow);
		}

		internal void SetRoot(JSONNode root, bool saveNow)
		{
			persistentJsonNode = root is JSONClass ? root : new JSONClass();
			Changed(saveNow);
		}

		internal void Changed(bool saveNow)
		{
			isDirty = true;
			if (saveNow)
			{
				Save();
			}
		}

		/// <summary>
		/// Writes a Persistent category to its file; a Resource category is not saved.
		/// </summary>
		public void Save()
		{
			isDirty = false;
			if (dataType != DataType.Persistent)
			{
				return;
			}
			AY_File.WriteToFile(DataFolder + path + ".json", persistentJsonNode.ToString(), true);
		}

		private JSONNode ParseObject(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				try
				{
					JSONNode node = JSONNode.Parse(text);
					if (node is JSONClass)
					{
						return node;
					}
				}
				catch (Exception e)
				{
					Debug.LogError("DataClass " + category + ": " + e.Message);
				}
			}
			return new JSONClass();
		}
	}
}
