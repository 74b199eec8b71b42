// Stand-in for UnityEngine.Debug (Unity engine): messages go to Application.logMessageReceived, which
// the player prints.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Exceptions get the stack trace of this logging call, not their own as in Unity, and the
        /// context arguments below are dropped.
        /// </summary>
        private static void Send(LogType type, object message) =>
            Application.RaiseLog(message?.ToString() ?? "Null", type == LogType.Exception ? Environment.StackTrace : "", type);

        public static void Log(object message) => Send(LogType.Log, message);
        public static void Log(object message, Object context) => Send(LogType.Log, message);
        public static void LogWarning(object message) => Send(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Send(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Send(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Send(LogType.Error, message);
        public static void LogError(object message, Object context) => Send(LogType.Error, message);
        public static void LogException(Exception exception) => Send(LogType.Exception, exception);

        /// <summary>Draws in the editor's scene view only, which has no stand-in.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
