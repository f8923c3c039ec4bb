// Stand-in for the Unity engine: the log, written to the console.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Log writes a line to standard output. LogWarning and LogError write to standard error,
    /// beginning with "Warning: " and "Error: ". A null message is written as "Null".
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(Text(message));
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + Text(message));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + Text(message));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        private static string Text(object message)
        {
            if (message == null)
            {
                return "Null";
            }
            return message.ToString();
        }
    }
}
