/*
 * Debug page that captures Unity log messages into a stack and lists them newest first, colored by
 * severity. The capture callback runs on whatever thread logs, so both it and Draw lock the stack.
 * Draw copies a snapshot under the lock and renders outside it.
 */
using ZALVITIX.Core.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Client
{
    public class DebugLogs : BaseDebugPage
    {
        private struct LogMessage
        {
            public string Message;
            public Color Color;

            public LogMessage(string message, Color color)
            {
                Message = message;
                Color = color;
            }
        }

        Vector2 _scroll;
        string _lastLogString;
        /// <summary>
        /// Stack order means ToArray yields the most recent message first, so new logs appear at
        /// the top.
        /// </summary>
        Stack<LogMessage> _logString;

        public override string Title { get { return "Logs"; } }

        public DebugLogs()
        {
            _logString = new Stack<LogMessage>();
            // The threaded callback can run off the main thread while Draw reads the same
            // stack.
            Application.logMessageReceivedThreaded += OnUnityDebugCallback;
        }

        public override void Draw()
        {
            GUI.skin.box.alignment = TextAnchor.UpperLeft;
            _scroll = GUILayout.BeginScrollView(_scroll);
            LogMessage[] logMessages;
            lock (_logString) {
                logMessages = _logString.ToArray();
            }
            foreach (var logMessage in logMessages) {
                // Each entry is cut to its first 10,000 characters before it is drawn.
                string cleanedLog = logMessage.Message.Length > 10000 ? logMessage.Message.Substring(0, 10000) : logMessage.Message;
                GUI.contentColor = logMessage.Color;
                GUILayout.Label(cleanedLog, GUILayout.Width(Screen.width - 50));
            }
            GUI.contentColor = Color.white;
            GUILayout.EndScrollView();

            if (GUILayout.Button("Clear All", GUILayout.Height(60))) {
                lock (_logString) {
                    // Resetting _lastLogString lets the next message be captured even if it
                    // repeats the last one cleared.
                    _lastLogString = string.Empty;
                    _logString.Clear();
                }
            }

            DrawCompleteDebugPage();
        }

        void OnUnityDebugCallback(string logString, string stackTrace, LogType logType)
        {
            lock (_logString)
            if (_lastLogString != logString) {
                _lastLogString = logString;
                string message = logString;

                // Stack traces are attached only for errors and exceptions.
                if (!string.IsNullOrEmpty(stackTrace) && (logType == LogType.Exception || logType == LogType.Error)) {
                    message += "\n" + stackTrace;
                }

                // Entries read like [frame][Warning]: text; Log and Assert entries keep the
                // default white.
                LogMessage newLogMessage = new LogMessage(string.Format("[{0}][{1}]: {2}", UnityRuntime.FrameCount, logType, message), Color.white);
                if (logType == LogType.Exception || logType == LogType.Error) {
                    newLogMessage.Color = Color.red;
                } else if (logType == LogType.Warning) {
                    newLogMessage.Color = Color.yellow;
                }
                _logString.Push(newLogMessage);
            }
        }
    }
}
