// Stand-in for the Unity engine: facts about the device, fixed so runs repeat.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "RalbeVex Android Device"; }
        }

        /// <summary>A fixed identifier in the hyphenated form.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return "3f2504e0-4f89-41d3-9a0c-0305e82c3301"; }
        }

        public static string operatingSystem
        {
            get { return "Android OS 9 / API-28"; }
        }
    }
}
