// Stand-in for the Unity engine's UI: what a layout asks of the elements it arranges.
namespace UnityEngine.UI
{
    /// <summary>Sizes an element reports to the layout around it; a negative value means not set.</summary>
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();

        void CalculateLayoutInputVertical();

        float minWidth { get; }

        float preferredWidth { get; }

        float flexibleWidth { get; }

        float minHeight { get; }

        float preferredHeight { get; }

        float flexibleHeight { get; }

        int layoutPriority { get; }
    }

    /// <summary>An element that can ask the layout around it to leave it out.</summary>
    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }
}
