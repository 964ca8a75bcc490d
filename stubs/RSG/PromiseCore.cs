// Stand-in for the RSG C# promise library (outside code).
using System;
using System.Collections.Generic;
using System.Threading;

namespace RSG
{
    /// <summary>
    /// The state machine shared by Promise and Promise&lt;PromisedT&gt;: it holds the state, the
    /// rejection and the listeners, and runs the listeners synchronously in the order they were
    /// added. Listeners added after settling run at once. The listeners that the promise classes
    /// add catch the exceptions of user handlers themselves.
    /// </summary>
    internal sealed class PromiseCore
    {
        private struct Listener
        {
            public Action onResolved;
            public Action<Exception> onRejected;
            public Action<float> onProgress;
        }

        private static readonly List<Listener> NoListeners = new List<Listener>();

        private static int lastId;

        private List<Listener> listeners;

        public PromiseCore()
        {
            Id = Interlocked.Increment(ref lastId);
            State = PromiseState.Pending;
        }

        public int Id { get; private set; }

        public string Name { get; set; }

        public PromiseState State { get; private set; }

        public Exception RejectionException { get; private set; }

        public bool IsPending
        {
            get { return State == PromiseState.Pending; }
        }

        public void Listen(Action onResolved, Action<Exception> onRejected, Action<float> onProgress)
        {
            if (State == PromiseState.Resolved)
            {
                if (onResolved != null)
                {
                    onResolved();
                }
            }
            else if (State == PromiseState.Rejected)
            {
                if (onRejected != null)
                {
                    onRejected(RejectionException);
                }
            }
            else
            {
                if (listeners == null)
                {
                    listeners = new List<Listener>();
                }
                listeners.Add(new Listener { onResolved = onResolved, onRejected = onRejected, onProgress = onProgress });
            }
        }

        /// <summary>
        /// Throws InvalidOperationException unless the promise is still pending.
        /// </summary>
        public void EnsurePending(string action)
        {
            if (State != PromiseState.Pending)
            {
                throw new InvalidOperationException(string.Format(
                    "Cannot {0} promise {1}: it is already {2}.", action, Describe(), State.ToString().ToLowerInvariant()));
            }
        }

        public void Resolve()
        {
            EnsurePending("resolve");
            State = PromiseState.Resolved;
            foreach (var listener in TakeListeners())
            {
                if (listener.onResolved != null)
                {
                    listener.onResolved();
                }
            }
        }

        public void Reject(Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex), "A promise must be rejected with an exception.");
            }
            EnsurePending("reject");
            RejectionException = ex;
            State = PromiseState.Rejected;
            foreach (var listener in TakeListeners())
            {
                if (listener.onRejected != null)
                {
                    listener.onRejected(ex);
                }
            }
        }

        public void ReportProgress(float progress)
        {
            EnsurePending("report progress on");
            if (listeners == null)
            {
                return;
            }
            // A copy, because a progress handler may add listeners or settle this promise.
            foreach (var listener in listeners.ToArray())
            {
                if (State != PromiseState.Pending)
                {
                    return;
                }
                if (listener.onProgress != null)
                {
                    listener.onProgress(progress);
                }
            }
        }

        public void RejectIfPending(Exception ex)
        {
            if (IsPending)
            {
                Reject(ex);
            }
        }

        public void ReportProgressIfPending(float progress)
        {
            if (IsPending)
            {
                ReportProgress(progress);
            }
        }

        /// <summary>
        /// Passes progress from an earlier promise on to this one, after giving it to onProgress.
        /// If onProgress throws, this promise is rejected with that exception.
        /// </summary>
        public void ForwardProgress(float progress, Action<float> onProgress)
        {
            if (!IsPending)
            {
                return;
            }
            if (onProgress != null)
            {
                try
                {
                    onProgress(progress);
                }
                catch (Exception ex)
                {
                    RejectIfPending(ex);
                    return;
                }
            }
            ReportProgressIfPending(progress);
        }

        private List<Listener> TakeListeners()
        {
            var taken = listeners ?? NoListeners;
            listeners = null;
            return taken;
        }

        private string Describe()
        {
            return string.IsNullOrEmpty(Name) ? "#" + Id : "#" + Id + " (" + Name + ")";
        }
    }
}
