// Stand-in for the Unity engine: assets loaded by path from the Resources folder beside the program.
// A .txt/.json/.csv/.bytes file is a TextAsset; any other file is a blank asset of the asked type
// (a prefab is a placeholder GameObject). Paths are without extension; a missing file gives null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path, systemTypeInstance);
            return file == null ? null : LoadFile(file, systemTypeInstance);
        }

        /// <summary>Every asset of type T in the folder and its subfolders, in path order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
            {
                return found.ToArray();
            }
            List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) || !Fits(f, typeof(T)))
                {
                    continue;
                }
                T asset = LoadFile(f, typeof(T)) as T;
                if (asset != null)
                {
                    found.Add(asset);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// This does nothing and returns nothing here; Unity's version returns an AsyncOperation
        /// and unloads assets that nothing references any more.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
        }

        private static bool IsText(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            // Only these four extensions are read as text in this stub; Unity also imports other
            // text files, such as .xml, .html and .yaml, as TextAsset.
            return ext == ".txt" || ext == ".json" || ext == ".csv" || ext == ".bytes";
        }

        /// <summary>The asset type a file holds by its extension; null when unknown.</summary>
        private static Type NaturalType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".txt":
                case ".json":
                case ".csv":
                case ".bytes":
                    return typeof(TextAsset);
                case ".prefab":
                    return typeof(GameObject);
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".tga":
                case ".psd":
                    return typeof(Texture2D);
                case ".mp3":
                case ".wav":
                case ".ogg":
                    return typeof(AudioClip);
                case ".mat":
                    return typeof(Material);
                case ".ttf":
                case ".otf":
                    return typeof(Font);
                default:
                    return null;
            }
        }

        private static bool Fits(string file, Type type)
        {
            Type natural = NaturalType(file);
            if (natural == null)
            {
                return false;
            }
            if (type.IsAssignableFrom(natural))
            {
                return true;
            }
            return natural == typeof(Texture2D) && type == typeof(Sprite);
        }

        private static string FindFile(string path, Type type)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            List<string> candidates = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    candidates.Add(f);
                }
            }
            candidates.Sort(StringComparer.Ordinal);
            foreach (string f in candidates)
            {
                if (Fits(f, type))
                {
                    return f;
                }
            }
            if (type == typeof(TextAsset))
            {
                return null;
            }
            // When no candidate's own type fits the asked type, the first non-text file is still
            // handed on, and LoadFile may then build a blank asset of the asked type for it;
            // Unity's Load gives null when the asset at the path is not of that type.
            foreach (string f in candidates)
            {
                if (!IsText(f))
                {
                    return f;
                }
            }
            return null;
        }

        private static Object LoadFile(string file, Type type)
        {
            Type assetType = type;
            if (IsText(file))
            {
                assetType = typeof(TextAsset);
            }
            else if (type.IsAbstract || type == typeof(Object) || type == typeof(Texture))
            {
                assetType = NaturalType(file);
            }
            if (assetType == null || !type.IsAssignableFrom(assetType))
            {
                return null;
            }
            string key = file + "|" + assetType.FullName;
            Object asset;
            if (s_Cache.TryGetValue(key, out asset))
            {
                return asset;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            if (assetType == typeof(TextAsset))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (assetType == typeof(GameObject))
            {
                asset = Placeholder.LoadPrefab(name, File.ReadAllText(file));
            }
            else if (assetType == typeof(Sprite))
            {
                asset = Sprite.Blank(name);
            }
            else if (assetType == typeof(Texture2D))
            {
                asset = new Texture2D();
            }
            else if (typeof(Component).IsAssignableFrom(assetType))
            {
                GameObject go = (GameObject)LoadFile(file, typeof(GameObject));
                asset = go.GetComponent(assetType);
            }
            else
            {
                try
                {
                    asset = (Object)Activator.CreateInstance(assetType, true);
                }
                catch (MissingMethodException)
                {
                    return null;
                }
            }
            if (asset == null)
            {
                return null;
            }
            if (!(asset is Component))
            {
                asset.m_Name = name;
            }
            s_Cache[key] = asset;
            return asset;
        }
    }
}
