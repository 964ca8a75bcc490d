/*
 * Small logging helpers, plus a way to get the calling method's name from the stack.
 */
using System.Diagnostics;
using UnityEngine;

namespace ZALVITIX.Core.Utils
{
    public static class DebugUtils
    {
        private const int methodStackTraceIndex = 1;

        public static string MethodName
        {
            // Frame 0 is this getter itself, so frame 1 is the method that read MethodName.
            get { return (new StackTrace()).GetFrame(methodStackTraceIndex).GetMethod().Name; }
        }

        public static void DebugLog(bool isDebug, string message, params object[] args)
        {
            if (isDebug)
                UnityEngine.Debug.LogFormat(message, args);

        }

        public static void DebugLogException(string message, System.Exception exception)
        {
            UnityEngine.Debug.LogError(message + exception);
        }
    }
}
