// Stand-in for the RSG C# promise library (outside code).
using System;

namespace RSG
{
    /// <summary>
    /// Carries the exception of Promise.UnhandledException.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
