using UnityEngine;

namespace RalbeVex.Public
{
	/// <summary>
	/// Loads textures by path, falling back to a small blank texture.
	/// </summary>
	public static class StreamTextureLoader
	{
		public static Texture2D GetTextureDefault()
		{
			return new Texture2D(2, 2);
		}

		/// <summary>
		/// With fromResources, puts the texture at the Resources path into texture and returns
		/// true. Otherwise, or when there is none, texture stays as it was and the result is false.
		/// </summary>
		public static bool LoadTexture(string path, ref Texture2D texture, bool mipmap, bool fromResources)
		{
			Texture2D loaded = fromResources ? Resources.Load<Texture2D>(path) : null;
			if (loaded == null)
			{
				Debug.LogWarning("StreamTextureLoader: no texture at " + path);
				return false;
			}
			texture = loaded;
			return true;
		}
	}
}
