// Stand-in for the Unity engine: small enumerations the game names.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum SendMessageOptions
    {
        /// <summary>A message no behaviour answers is logged as an error.</summary>
        RequireReceiver = 0,
        /// <summary>A message no behaviour answers is ignored.</summary>
        DontRequireReceiver = 1
    }
}
