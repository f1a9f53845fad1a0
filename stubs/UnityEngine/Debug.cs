// Stand-in for UnityEngine.Debug: prints the log to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { write("", message); }
        public static void LogFormat(string format, params object[] args) { write("", string.Format(format, args)); }
        public static void LogWarning(object message) { write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { write("Exception: ", exception); }

        /// <summary>
        /// Levels appear here as a text prefix on standard output, whereas Unity passes the log
        /// type apart from the message text.
        /// </summary>
        static void write(string level, object message)
        {
            Console.Out.WriteLine(level + (message == null ? "Null" : message.ToString()));
        }
    }
}
