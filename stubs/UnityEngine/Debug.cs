// Stand-in for Unity's Debug: Log, LogWarning, LogError and LogException write to the console; Hook lets the host see them.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>Host hook (not Unity's): called for every message.</summary>
        public static Action<LogType, string> Hook;

        /// <summary>Host switch (not Unity's): whether messages are written to the console.</summary>
        public static bool WriteToConsole = true;

        static readonly object s_Lock = new object();

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (WriteToConsole)
            {
                lock (s_Lock)
                {
                    if (type == LogType.Log) Console.Out.WriteLine(text);
                    else Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ") + text);
                }
            }
            Action<LogType, string> hook = Hook;
            if (hook != null) hook(type, text);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
    }
}
