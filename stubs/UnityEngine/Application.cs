// Stand-in for the Unity engine: facts about the running app and its quit request.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The app runs as on an Android phone on a local network. persistentDataPath is the folder in
    /// the environment variable RALBEVEX_DATA, or else ~/.ralbevex; it is created when read.
    /// Quit() does not end the process: it sets quitRequested and raises quitting, which the host
    /// listens to.
    /// </summary>
    public static class Application
    {
        private static int s_TargetFrameRate = -1;
        private static NetworkReachability s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("RALBEVEX_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ralbevex");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The game's data folder: the folder of the built program, which holds Resources.</summary>
        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }

        /// <summary>The StreamingAssets folder beside the built program.</summary>
        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>Reachable over the local network unless a test sets it otherwise.</summary>
        public static NetworkReachability internetReachability
        {
            get { return s_Reachability; }
            set { s_Reachability = value; }
        }

        /// <summary>Frames per second asked for; -1 when not set. The frame runner reads it.</summary>
        public static int targetFrameRate
        {
            get { return s_TargetFrameRate; }
            set { s_TargetFrameRate = value; }
        }

        /// <summary>True once Quit() has been called.</summary>
        public static bool quitRequested { get; private set; }

        /// <summary>Raised by each call of Quit().</summary>
        public static event Action quitting;

        public static void Quit()
        {
            quitRequested = true;
            Action handler = quitting;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
