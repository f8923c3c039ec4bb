// Stand-in for the Unity engine's UI: requests to lay out a rectangle again; no layout is computed, so they do nothing.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
