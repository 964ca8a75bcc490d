// Stand-in for the Bugly crash-report SDK (outside code): keeps the settings it is given and, once
// its exception handler is on, records the exceptions the game logs instead of sending them.
using System.Collections.Generic;
using UnityEngine;

public static class BuglyAgent
{
    private static readonly List<string> _reports = new List<string>();

    public static bool DebugMode { get; private set; }

    public static bool ExceptionHandlerEnabled { get; private set; }

    /// <summary>Exceptions caught since the handler was enabled: message, then stack trace.</summary>
    public static IList<string> Reports { get { return _reports.AsReadOnly(); } }

    public static void ConfigDebugMode(bool enable)
    {
        DebugMode = enable;
    }

    public static void EnableExceptionHandler()
    {
        if (ExceptionHandlerEnabled) return;
        ExceptionHandlerEnabled = true;
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (type == LogType.Exception) _reports.Add(condition + "\n" + stackTrace);
        };
    }
}
