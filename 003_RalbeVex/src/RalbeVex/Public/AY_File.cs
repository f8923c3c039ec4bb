using System;
using System.IO;
using UnityEngine;

namespace RalbeVex.Public
{
	/// <summary>
	/// Text files in the app's own storage (Application.persistentDataPath) and text assets in
	/// Resources. File names are relative to the storage folder; a leading '/' is allowed.
	/// </summary>
	public static class AY_File
	{
		public static string GetInternalStoragePath()
		{
			return Application.persistentDataPath;
		}

		/// <summary>
		/// The file's text, or an empty string when the file does not exist or cannot be read.
		/// </summary>
		public static string ReadFromFile(string fileName)
		{
			string path = GetFullPath(fileName);
			try
			{
				if (File.Exists(path))
				{
					return File.ReadAllText(path);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("AY_File ReadFromFile " + path + ": " + e.Message);
			}
			return string.Empty;
		}

		/// <summary>
		/// Writes the whole file, creating its folder. With safeWrite the text goes to a temporary
		/// file first, which then replaces the old one, so an interrupted write keeps the old file.
		/// </summary>
		public static void WriteToFile(string fileName, string content, bool safeWrite = false)
		{
			string path = GetFullPath(fileName);
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				if (safeWrite)
				{
					string tmpPath = path + ".tmp";
					File.WriteAllText(tmpPath, content ?? string.Empty);
					File.Move(tmpPath, path, true);
				}
				else
				{
					File.WriteAllText(path, content ?? string.Empty);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("AY_File WriteToFile " + path + ": " + e.Message);
			}
		}

		/// <summary>
		/// The text of the TextAsset at a Resources path (without extension), or null when there
		/// is none.
		/// </summary>
		public static string ReadFromResources(string resourcePath)
		{
			TextAsset textAsset = Resources.Load<TextAsset>(resourcePath);
			if (textAsset == null)
			{
				Debug.LogError("AY_File ReadFromResources: no text asset at " + resourcePath);
				return null;
			}
			return textAsset.text;
		}

		private static string GetFullPath(string fileName)
		{
			return Path.Combine(GetInternalStoragePath(), fileName.TrimStart('/', '\\'));
		}
	}
}
