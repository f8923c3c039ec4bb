// Stand-in for the Unity engine's UI: the base of the components that decide what a pointer is over.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
