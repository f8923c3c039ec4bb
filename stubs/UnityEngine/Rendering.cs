// Stand-in for the Unity engine: rendering enumerations the game names (nothing is drawn).
namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        Disabled = 0,
        Always = 8
    }

    public enum StencilOp
    {
        Keep = 0,
        Replace = 2
    }

    [System.Flags]
    public enum ColorWriteMask
    {
        Alpha = 1,
        Blue = 2,
        Green = 4,
        Red = 8,
        All = 15
    }
}
