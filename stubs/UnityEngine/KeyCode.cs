// Stand-in for the Unity engine: the keys the game asks about.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        /// <summary>The escape key; on Android, the back key.</summary>
        Escape = 27
    }
}
