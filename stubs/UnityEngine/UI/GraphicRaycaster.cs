// Stand-in for the Unity engine's UI: the component that lets a canvas's graphics receive pointer events.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
