// Stand-in for the Unity engine's UI: a component that changes the material a graphic is drawn with.
namespace UnityEngine.UI
{
    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }
}
