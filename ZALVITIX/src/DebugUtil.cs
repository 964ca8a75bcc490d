using System;

/// <summary>
/// Logging filtered by a mask of E_LogLevel flags. What passes goes to the Unity console and, when
/// writeFile is set, to the day's log file, both through LogWriter.
/// </summary>
public static class DebugUtil
{
    private static E_LogLevel logMask = E_LogLevel.ALL;
    private static LogWriter logWriter;

    public static void SetLogMask(E_LogLevel mask)
    {
        logMask = mask;
    }

    public static void Debug(string msg, bool writeFile = false)
    {
        Log(E_LogLevel.DEBUG, msg, writeFile);
    }

    public static void Info(string msg, bool writeFile = false)
    {
        Log(E_LogLevel.INFO, msg, writeFile);
    }

    public static void Error(string msg, bool writeFile = false)
    {
        Log(E_LogLevel.ERROR, msg, writeFile);
    }

    private static void Log(E_LogLevel level, string msg, bool writeFile)
    {
        if ((logMask & level) == 0)
        {
            return;
        }
        if (logWriter == null)
        {
            logWriter = new LogWriter();
        }
        string line = string.Format("[{0}][{1}] {2}", DateTime.Now.ToString("HH:mm:ss.fff"), level, msg);
        logWriter.WriteLog(line, level, true, writeFile);
    }
}
