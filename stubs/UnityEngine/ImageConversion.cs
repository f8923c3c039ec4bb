// Stand-in for the Unity engine: image encoding (no pixels exist, so the image is empty).
namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>Returns an empty byte array: textures here hold no pixel data.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            return new byte[0];
        }
    }
}
