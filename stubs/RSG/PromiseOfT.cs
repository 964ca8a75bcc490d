// Stand-in for the RSG C# promise library (outside code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    /// <summary>
    /// A promise that resolves with a value. It settles synchronously, like Promise: handlers run
    /// at once, in the order they were added, and an exception thrown by a handler rejects the
    /// promise that its Then or Catch returned.
    /// </summary>
    public class Promise<PromisedT> : IPromise<PromisedT>, IPendingPromise<PromisedT>, IPromiseInfo
    {
        private readonly PromiseCore core = new PromiseCore();

        private PromisedT resolveValue;

        public Promise()
        {
        }

        /// <summary>
        /// Runs resolver at once with this promise's Resolve and Reject. An exception thrown by
        /// resolver rejects the promise if it is still pending.
        /// </summary>
        public Promise(Action<Action<PromisedT>, Action<Exception>> resolver)
        {
            try
            {
                resolver(Resolve, Reject);
            }
            catch (Exception ex)
            {
                if (!core.IsPending)
                {
                    throw;
                }
                Reject(ex);
            }
        }

        public int Id
        {
            get { return core.Id; }
        }

        public string Name
        {
            get { return core.Name; }
        }

        public PromiseState CurState
        {
            get { return core.State; }
        }

        internal PromiseCore Core
        {
            get { return core; }
        }

        public IPromise<PromisedT> WithName(string name)
        {
            core.Name = name;
            return this;
        }

        /// <summary>
        /// Throws InvalidOperationException if the promise is already resolved or rejected.
        /// </summary>
        public void Resolve(PromisedT value)
        {
            core.EnsurePending("resolve");
            resolveValue = value;
            core.Resolve();
        }

        /// <summary>
        /// Throws InvalidOperationException if the promise is already resolved or rejected.
        /// </summary>
        public void Reject(Exception ex)
        {
            core.Reject(ex);
        }

        /// <summary>
        /// Throws InvalidOperationException if the promise is already resolved or rejected.
        /// </summary>
        public void ReportProgress(float progress)
        {
            core.ReportProgress(progress);
        }

        // ---- static helpers ----

        public static IPromise<PromisedT> Resolved(PromisedT value)
        {
            var promise = new Promise<PromisedT>();
            promise.Resolve(value);
            return promise;
        }

        public static IPromise<PromisedT> Rejected(Exception ex)
        {
            var promise = new Promise<PromisedT>();
            promise.Reject(ex);
            return promise;
        }

        public static IPromise<IEnumerable<PromisedT>> All(params IPromise<PromisedT>[] promises)
        {
            return All((IEnumerable<IPromise<PromisedT>>)promises);
        }

        /// <summary>
        /// Resolves with the values in the order of the promises once all have resolved (at once,
        /// with no values, for none) and rejects on the first rejection. Progress is the average
        /// over the promises, a resolved one counting as 1.
        /// </summary>
        public static IPromise<IEnumerable<PromisedT>> All(IEnumerable<IPromise<PromisedT>> promises)
        {
            var list = promises.ToArray();
            var result = new Promise<IEnumerable<PromisedT>>();
            var values = new PromisedT[list.Length];
            if (list.Length == 0)
            {
                result.Resolve(values);
                return result;
            }
            var progress = new float[list.Length];
            var remaining = list.Length;
            for (var i = 0; i < list.Length; i++)
            {
                var index = i;
                ListenTo(list[i],
                    value =>
                    {
                        values[index] = value;
                        progress[index] = 1f;
                        remaining--;
                        if (remaining == 0)
                        {
                            result.ResolveIfPending(values);
                        }
                        else
                        {
                            result.core.ReportProgressIfPending(progress.Average());
                        }
                    },
                    result.core.RejectIfPending,
                    value =>
                    {
                        progress[index] = value;
                        result.core.ReportProgressIfPending(progress.Average());
                    });
            }
            return result;
        }

        public static IPromise<PromisedT> Race(params IPromise<PromisedT>[] promises)
        {
            return Race((IEnumerable<IPromise<PromisedT>>)promises);
        }

        /// <summary>
        /// Settles like the first promise to settle. Rejects when given no promises. Progress is
        /// the highest progress reported so far.
        /// </summary>
        public static IPromise<PromisedT> Race(IEnumerable<IPromise<PromisedT>> promises)
        {
            var list = promises.ToArray();
            var result = new Promise<PromisedT>();
            if (list.Length == 0)
            {
                result.Reject(new InvalidOperationException("Race needs at least one promise."));
                return result;
            }
            var best = 0f;
            foreach (var promise in list)
            {
                ListenTo(promise,
                    result.ResolveIfPending,
                    result.core.RejectIfPending,
                    value =>
                    {
                        if (value > best)
                        {
                            best = value;
                            result.core.ReportProgressIfPending(value);
                        }
                    });
            }
            return result;
        }

        // ---- Then and friends ----

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved)
        {
            return ThenCore(onResolved, null, null);
        }

        public IPromise Then(Func<PromisedT, IPromise> onResolved)
        {
            return ThenCore(onResolved, null, null);
        }

        public IPromise Then(Action<PromisedT> onResolved)
        {
            return ThenCore(AsStep(onResolved), null, null);
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved, Func<Exception, IPromise<ConvertedT>> onRejected)
        {
            return ThenCore(onResolved, onRejected, null);
        }

        /// <summary>
        /// If this promise rejects, onRejected handles the rejection and the returned promise
        /// resolves after it (unless it throws).
        /// </summary>
        public IPromise Then(Func<PromisedT, IPromise> onResolved, Action<Exception> onRejected)
        {
            return ThenCore(onResolved, Promise.AsHandler(onRejected), null);
        }

        public IPromise Then(Action<PromisedT> onResolved, Action<Exception> onRejected)
        {
            return ThenCore(AsStep(onResolved), Promise.AsHandler(onRejected), null);
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved, Func<Exception, IPromise<ConvertedT>> onRejected, Action<float> onProgress)
        {
            return ThenCore(onResolved, onRejected, onProgress);
        }

        public IPromise Then(Func<PromisedT, IPromise> onResolved, Action<Exception> onRejected, Action<float> onProgress)
        {
            return ThenCore(onResolved, Promise.AsHandler(onRejected), onProgress);
        }

        public IPromise Then(Action<PromisedT> onResolved, Action<Exception> onRejected, Action<float> onProgress)
        {
            return ThenCore(AsStep(onResolved), Promise.AsHandler(onRejected), onProgress);
        }

        /// <summary>
        /// The returned promise resolves with transform's result for this promise's value.
        /// </summary>
        public IPromise<ConvertedT> Then<ConvertedT>(Func<PromisedT, ConvertedT> transform)
        {
            return ThenCore(value => Promise<ConvertedT>.Resolved(transform(value)), null, null);
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            return ThenCore((Func<PromisedT, IPromise>)null, Promise.AsHandler(onRejected), null);
        }

        /// <summary>
        /// The returned promise resolves with this promise's value, or with onRejected's result if
        /// this promise rejects.
        /// </summary>
        public IPromise<PromisedT> Catch(Func<Exception, PromisedT> onRejected)
        {
            return ThenCore(Resolved, ex => Resolved(onRejected(ex)), null);
        }

        public IPromise<PromisedT> Progress(Action<float> onProgress)
        {
            return ThenCore(Resolved, null, onProgress);
        }

        public IPromise<IEnumerable<ConvertedT>> ThenAll<ConvertedT>(Func<PromisedT, IEnumerable<IPromise<ConvertedT>>> chain)
        {
            return ThenCore(value => Promise<ConvertedT>.All(chain(value)), null, null);
        }

        public IPromise ThenAll(Func<PromisedT, IEnumerable<IPromise>> chain)
        {
            return ThenCore(value => Promise.All(chain(value)), null, null);
        }

        public IPromise<ConvertedT> ThenRace<ConvertedT>(Func<PromisedT, IEnumerable<IPromise<ConvertedT>>> chain)
        {
            return ThenCore(value => Promise<ConvertedT>.Race(chain(value)), null, null);
        }

        public IPromise ThenRace(Func<PromisedT, IEnumerable<IPromise>> chain)
        {
            return ThenCore(value => Promise.Race(chain(value)), null, null);
        }

        /// <summary>
        /// onComplete runs after either outcome, which then passes on unchanged unless onComplete
        /// throws.
        /// </summary>
        public IPromise<PromisedT> Finally(Action onComplete)
        {
            return ThenCore(
                value =>
                {
                    onComplete();
                    return Resolved(value);
                },
                ex =>
                {
                    onComplete();
                    return Rejected(ex);
                },
                null);
        }

        public IPromise ContinueWith(Func<IPromise> onResolved)
        {
            return ThenCore(value => onResolved(), ex => onResolved(), null);
        }

        public IPromise<ConvertedT> ContinueWith<ConvertedT>(Func<IPromise<ConvertedT>> onComplete)
        {
            return ThenCore(value => onComplete(), ex => onComplete(), null);
        }

        public void Done(Action<PromisedT> onResolved, Action<Exception> onRejected)
        {
            ReportUnhandled(ThenCore(AsStep(onResolved), Promise.AsHandler(onRejected), null));
        }

        public void Done(Action<PromisedT> onResolved)
        {
            ReportUnhandled(ThenCore(AsStep(onResolved), null, null));
        }

        public void Done()
        {
            core.Listen(null, ex => Promise.PropagateUnhandledException(this, ex), null);
        }

        // ---- plumbing ----

        internal void ResolveIfPending(PromisedT value)
        {
            if (core.IsPending)
            {
                Resolve(value);
            }
        }

        private void Listen(Action<PromisedT> onResolved, Action<Exception> onRejected, Action<float> onProgress)
        {
            core.Listen(onResolved == null ? null : () => onResolved(resolveValue), onRejected, onProgress);
        }

        /// <summary>
        /// Like Promise's ThenCore: a null onResolved resolves the returned promise, a null
        /// onRejected passes the rejection on, and handler exceptions reject the returned promise.
        /// </summary>
        private Promise ThenCore(Func<PromisedT, IPromise> onResolved, Func<Exception, IPromise> onRejected, Action<float> onProgress)
        {
            var result = new Promise();
            result.Core.Name = core.Name;
            Listen(
                value =>
                {
                    if (onResolved == null)
                    {
                        if (result.Core.IsPending)
                        {
                            result.Core.Resolve();
                        }
                        return;
                    }
                    Promise.RunAndFollow(() => onResolved(value), result);
                },
                ex =>
                {
                    if (onRejected == null)
                    {
                        result.Core.RejectIfPending(ex);
                        return;
                    }
                    Promise.RunAndFollow(() => onRejected(ex), result);
                },
                value => result.Core.ForwardProgress(value, onProgress));
            return result;
        }

        private Promise<ConvertedT> ThenCore<ConvertedT>(Func<PromisedT, IPromise<ConvertedT>> onResolved, Func<Exception, IPromise<ConvertedT>> onRejected, Action<float> onProgress)
        {
            var result = new Promise<ConvertedT>();
            result.core.Name = core.Name;
            Listen(
                value => Promise<ConvertedT>.RunAndFollow(() => onResolved(value), result),
                ex =>
                {
                    if (onRejected == null)
                    {
                        result.core.RejectIfPending(ex);
                        return;
                    }
                    Promise<ConvertedT>.RunAndFollow(() => onRejected(ex), result);
                },
                value => result.core.ForwardProgress(value, onProgress));
            return result;
        }

        /// <summary>
        /// Calls handler and makes result settle like the promise it returns. Does nothing if
        /// result has already settled (for example after a progress handler threw).
        /// </summary>
        internal static void RunAndFollow(Func<IPromise<PromisedT>> handler, Promise<PromisedT> result)
        {
            if (!result.core.IsPending)
            {
                return;
            }
            IPromise<PromisedT> next;
            try
            {
                next = handler();
            }
            catch (Exception ex)
            {
                result.core.RejectIfPending(ex);
                return;
            }
            ListenTo(next, result.ResolveIfPending, result.core.RejectIfPending, result.core.ReportProgressIfPending);
        }

        /// <summary>
        /// Waits on any IPromise&lt;PromisedT&gt;; a null promise counts as a rejection.
        /// </summary>
        internal static void ListenTo(IPromise<PromisedT> promise, Action<PromisedT> onResolved, Action<Exception> onRejected, Action<float> onProgress)
        {
            if (promise == null)
            {
                onRejected(new InvalidOperationException("Expected a promise but got null (from a handler or a promise list)."));
                return;
            }
            var own = promise as Promise<PromisedT>;
            if (own != null)
            {
                own.Listen(onResolved, onRejected, onProgress);
            }
            else
            {
                promise.Then(onResolved, onRejected, onProgress);
            }
        }

        private static Func<PromisedT, IPromise> AsStep(Action<PromisedT> onResolved)
        {
            if (onResolved == null)
            {
                return null;
            }
            return value =>
            {
                onResolved(value);
                return Promise.Resolved();
            };
        }

        private void ReportUnhandled(Promise chain)
        {
            chain.Core.Listen(null, ex => Promise.PropagateUnhandledException(this, ex), null);
        }
    }
}
