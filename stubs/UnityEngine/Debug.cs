// Stand-in for the engine's Debug log: writes to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, Text(message), Environment.StackTrace);
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), Environment.StackTrace);
        public static void LogError(object message) => Write(LogType.Error, Text(message), Environment.StackTrace);
        public static void LogException(Exception exception)
            => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");

        static string Text(object message) => message == null ? "Null" : message.ToString();

        /// <summary>
        /// Prints to standard output, unlike the engine's editor Console window, then raises
        /// Application's log event.
        /// </summary>
        static void Write(LogType type, string condition, string stackTrace)
        {
            Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}
