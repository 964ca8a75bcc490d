// Stand-in for the Unity engine (outside code): Debug and its logger. Messages go to the console
// (standard error) and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;

        /// <summary>Messages at least this severe are written (Unity's order: Exception, Error, Assert, Warning, Log).</summary>
        public LogType filterLogType { get; set; } = LogType.Log;

        private static int Severity(LogType type)
        {
            switch (type)
            {
                case LogType.Exception: return 0;
                case LogType.Error: return 1;
                case LogType.Assert: return 2;
                case LogType.Warning: return 3;
                default: return 4;
            }
        }

        public bool IsLogTypeAllowed(LogType logType)
        {
            return logEnabled && (logType == LogType.Exception || Severity(logType) <= Severity(filterLogType));
        }

        public void Log(object message)
        {
            Write(LogType.Log, message?.ToString() ?? "Null", null);
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            Write(logType, args == null || args.Length == 0 ? format : string.Format(format, args), null);
        }

        public void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

        internal void Write(LogType type, string message, string stackTrace)
        {
            // The message reaches Application before the filter is checked, so logMessageReceived
            // also gets messages that logEnabled or filterLogType hold back; in Unity's Logger
            // such a message reaches no handler.
            Application.RaiseLog(message, stackTrace ?? "", type);
            if (!IsLogTypeAllowed(type) || !Debug.WriteToConsole) return;
            Console.Error.WriteLine("[" + type + "] " + message + (type == LogType.Exception && stackTrace != null ? "\n" + stackTrace : ""));
        }
    }

    public static class Debug
    {
        private static readonly Logger _logger = new Logger();

        /// <summary>Stand-in switch: whether messages are printed to standard error.</summary>
        public static bool WriteToConsole = true;

        public static ILogger unityLogger { get { return _logger; } }

        public static ILogger logger { get { return _logger; } }

        public static void Log(object message) { _logger.Write(LogType.Log, message?.ToString() ?? "Null", null); }
        /// <summary>
        /// The context is dropped here; Unity keeps it with the message so the editor can point to
        /// that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { _logger.LogFormat(LogType.Log, null, format, args); }
        public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
        public static void LogWarning(object message) { _logger.Write(LogType.Warning, message?.ToString() ?? "Null", null); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { _logger.LogFormat(LogType.Warning, null, format, args); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }
        public static void LogError(object message) { _logger.Write(LogType.Error, message?.ToString() ?? "Null", null); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { _logger.LogFormat(LogType.Error, null, format, args); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }
        public static void LogException(Exception exception) { _logger.LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }
}

namespace UnityEngine.Assertions
{
}
