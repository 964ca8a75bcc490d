// Stand-in for the RSG C# promise library (outside code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    /// <summary>
    /// A promise without a value. It settles synchronously: Resolve and Reject run the waiting
    /// handlers at once, in the order they were added, and a handler added to a settled promise
    /// runs at once. An exception thrown by a handler rejects the promise that its Then or Catch
    /// returned; it does not reach the caller of Resolve or Reject.
    /// </summary>
    public class Promise : IPromise, IPendingPromise, IPromiseInfo
    {
        /// <summary>
        /// Raised when a rejection reaches Done without a rejection handler, or when a Done handler
        /// throws. The sender is the promise that Done was called on.
        /// </summary>
        public static event EventHandler<ExceptionEventArgs> UnhandledException;

        private readonly PromiseCore core = new PromiseCore();

        public Promise()
        {
        }

        /// <summary>
        /// Runs resolver at once with this promise's Resolve and Reject. An exception thrown by
        /// resolver rejects the promise if it is still pending.
        /// </summary>
        public Promise(Action<Action, Action<Exception>> resolver)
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

        public IPromise WithName(string name)
        {
            core.Name = name;
            return this;
        }

        /// <summary>
        /// Throws InvalidOperationException if the promise is already resolved or rejected.
        /// </summary>
        public void Resolve()
        {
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

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception ex)
        {
            var promise = new Promise();
            promise.Reject(ex);
            return promise;
        }

        public static IPromise All(params IPromise[] promises)
        {
            return All((IEnumerable<IPromise>)promises);
        }

        /// <summary>
        /// Resolves when every promise has resolved (at once for none) and rejects on the first
        /// rejection. Progress is the average over the promises, a resolved one counting as 1.
        /// </summary>
        public static IPromise All(IEnumerable<IPromise> promises)
        {
            var list = promises.ToArray();
            var result = new Promise();
            if (list.Length == 0)
            {
                result.Resolve();
                return result;
            }
            var progress = new float[list.Length];
            var remaining = list.Length;
            for (var i = 0; i < list.Length; i++)
            {
                var index = i;
                ListenTo(list[i],
                    () =>
                    {
                        progress[index] = 1f;
                        remaining--;
                        if (remaining == 0)
                        {
                            if (result.core.IsPending)
                            {
                                result.core.Resolve();
                            }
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

        public static IPromise Race(params IPromise[] promises)
        {
            return Race((IEnumerable<IPromise>)promises);
        }

        /// <summary>
        /// Settles like the first promise to settle. Rejects when given no promises. Progress is
        /// the highest progress reported so far.
        /// </summary>
        public static IPromise Race(IEnumerable<IPromise> promises)
        {
            var list = promises.ToArray();
            var result = new Promise();
            if (list.Length == 0)
            {
                result.Reject(new InvalidOperationException("Race needs at least one promise."));
                return result;
            }
            var best = 0f;
            foreach (var promise in list)
            {
                ListenTo(promise,
                    () =>
                    {
                        if (result.core.IsPending)
                        {
                            result.core.Resolve();
                        }
                    },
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

        public static IPromise Sequence(params Func<IPromise>[] fns)
        {
            return Sequence((IEnumerable<Func<IPromise>>)fns);
        }

        /// <summary>
        /// Calls the functions one after another, each when the promise of the one before has
        /// resolved, and resolves after the last. The list is copied when Sequence is called. The
        /// first rejection (or exception) rejects the result and the rest are not called. Progress
        /// for step i of n runs from i/n to (i+1)/n.
        /// </summary>
        public static IPromise Sequence(IEnumerable<Func<IPromise>> fns)
        {
            var steps = fns.ToArray();
            var result = new Promise();
            RunSequence(steps, 0, result);
            return result;
        }

        /// <summary>
        /// Loops while steps finish synchronously, so long sequences of already-settled promises
        /// do not nest deeper on the stack with every step.
        /// </summary>
        private static void RunSequence(Func<IPromise>[] steps, int start, Promise result)
        {
            for (var index = start; index < steps.Length; index++)
            {
                if (!result.core.IsPending)
                {
                    return;
                }
                if (index > 0)
                {
                    result.core.ReportProgressIfPending((float)index / steps.Length);
                }
                IPromise step;
                try
                {
                    step = steps[index]();
                }
                catch (Exception ex)
                {
                    result.core.RejectIfPending(ex);
                    return;
                }
                var current = index;
                var starting = true;
                var finishedWhileStarting = false;
                ListenTo(step,
                    () =>
                    {
                        if (starting)
                        {
                            finishedWhileStarting = true;
                        }
                        else
                        {
                            RunSequence(steps, current + 1, result);
                        }
                    },
                    result.core.RejectIfPending,
                    value => result.core.ReportProgressIfPending((current + value) / steps.Length));
                starting = false;
                if (!finishedWhileStarting)
                {
                    return;
                }
            }
            if (result.core.IsPending)
            {
                result.core.Resolve();
            }
        }

        // ---- Then and friends ----

        public IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved)
        {
            return ThenCore(onResolved, null, null);
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            return ThenCore(onResolved, null, null);
        }

        public IPromise Then(Action onResolved)
        {
            return ThenCore(AsStep(onResolved), null, null);
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved, Func<Exception, IPromise<ConvertedT>> onRejected)
        {
            return ThenCore(onResolved, onRejected, null);
        }

        /// <summary>
        /// If this promise rejects, onRejected handles the rejection and the returned promise
        /// resolves after it (unless it throws).
        /// </summary>
        public IPromise Then(Func<IPromise> onResolved, Action<Exception> onRejected)
        {
            return ThenCore(onResolved, AsHandler(onRejected), null);
        }

        public IPromise Then(Action onResolved, Action<Exception> onRejected)
        {
            return ThenCore(AsStep(onResolved), AsHandler(onRejected), null);
        }

        public IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved, Func<Exception, IPromise<ConvertedT>> onRejected, Action<float> onProgress)
        {
            return ThenCore(onResolved, onRejected, onProgress);
        }

        public IPromise Then(Func<IPromise> onResolved, Action<Exception> onRejected, Action<float> onProgress)
        {
            return ThenCore(onResolved, AsHandler(onRejected), onProgress);
        }

        public IPromise Then(Action onResolved, Action<Exception> onRejected, Action<float> onProgress)
        {
            return ThenCore(AsStep(onResolved), AsHandler(onRejected), onProgress);
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            return ThenCore(null, AsHandler(onRejected), null);
        }

        public IPromise Progress(Action<float> onProgress)
        {
            return ThenCore(null, null, onProgress);
        }

        public IPromise ThenAll(Func<IEnumerable<IPromise>> chain)
        {
            return ThenCore(() => All(chain()), null, null);
        }

        public IPromise<IEnumerable<ConvertedT>> ThenAll<ConvertedT>(Func<IEnumerable<IPromise<ConvertedT>>> chain)
        {
            return ThenCore(() => Promise<ConvertedT>.All(chain()), null, null);
        }

        public IPromise ThenSequence(Func<IEnumerable<Func<IPromise>>> chain)
        {
            return ThenCore(() => Sequence(chain()), null, null);
        }

        public IPromise ThenRace(Func<IEnumerable<IPromise>> chain)
        {
            return ThenCore(() => Race(chain()), null, null);
        }

        public IPromise<ConvertedT> ThenRace<ConvertedT>(Func<IEnumerable<IPromise<ConvertedT>>> chain)
        {
            return ThenCore(() => Promise<ConvertedT>.Race(chain()), null, null);
        }

        public IPromise Finally(Action onComplete)
        {
            return ThenCore(
                () =>
                {
                    onComplete();
                    return Resolved();
                },
                ex =>
                {
                    onComplete();
                    return Rejected(ex);
                },
                null);
        }

        public IPromise ContinueWith(Func<IPromise> onComplete)
        {
            return ThenCore(onComplete, ex => onComplete(), null);
        }

        public IPromise<ConvertedT> ContinueWith<ConvertedT>(Func<IPromise<ConvertedT>> onComplete)
        {
            return ThenCore(onComplete, ex => onComplete(), null);
        }

        public void Done(Action onResolved, Action<Exception> onRejected)
        {
            ReportUnhandled(ThenCore(AsStep(onResolved), AsHandler(onRejected), null));
        }

        public void Done(Action onResolved)
        {
            ReportUnhandled(ThenCore(AsStep(onResolved), null, null));
        }

        public void Done()
        {
            ReportUnhandled(this);
        }

        // ---- plumbing shared with Promise<PromisedT> ----

        /// <summary>
        /// Every Then-like method ends here. A null onResolved passes the resolution on and a null
        /// onRejected passes the rejection on. Otherwise the returned promise follows the promise
        /// that the handler returns, and an exception thrown by a handler rejects it. Progress of
        /// this promise goes to onProgress and then on to the returned promise.
        /// </summary>
        private Promise ThenCore(Func<IPromise> onResolved, Func<Exception, IPromise> onRejected, Action<float> onProgress)
        {
            var result = new Promise();
            result.core.Name = core.Name;
            core.Listen(
                () =>
                {
                    if (onResolved == null)
                    {
                        if (result.core.IsPending)
                        {
                            result.core.Resolve();
                        }
                        return;
                    }
                    RunAndFollow(onResolved, result);
                },
                ex =>
                {
                    if (onRejected == null)
                    {
                        result.core.RejectIfPending(ex);
                        return;
                    }
                    RunAndFollow(() => onRejected(ex), result);
                },
                value => result.core.ForwardProgress(value, onProgress));
            return result;
        }

        private Promise<ConvertedT> ThenCore<ConvertedT>(Func<IPromise<ConvertedT>> onResolved, Func<Exception, IPromise<ConvertedT>> onRejected, Action<float> onProgress)
        {
            var result = new Promise<ConvertedT>();
            result.Core.Name = core.Name;
            core.Listen(
                () => Promise<ConvertedT>.RunAndFollow(onResolved, result),
                ex =>
                {
                    if (onRejected == null)
                    {
                        result.Core.RejectIfPending(ex);
                        return;
                    }
                    Promise<ConvertedT>.RunAndFollow(() => onRejected(ex), result);
                },
                value => result.Core.ForwardProgress(value, onProgress));
            return result;
        }

        /// <summary>
        /// Calls handler and makes result settle like the promise it returns. Does nothing if
        /// result has already settled (for example after a progress handler threw).
        /// </summary>
        internal static void RunAndFollow(Func<IPromise> handler, Promise result)
        {
            if (!result.core.IsPending)
            {
                return;
            }
            IPromise next;
            try
            {
                next = handler();
            }
            catch (Exception ex)
            {
                result.core.RejectIfPending(ex);
                return;
            }
            ListenTo(next,
                () =>
                {
                    if (result.core.IsPending)
                    {
                        result.core.Resolve();
                    }
                },
                result.core.RejectIfPending,
                result.core.ReportProgressIfPending);
        }

        /// <summary>
        /// Waits on any IPromise; a null promise counts as a rejection.
        /// </summary>
        internal static void ListenTo(IPromise promise, Action onResolved, Action<Exception> onRejected, Action<float> onProgress)
        {
            if (promise == null)
            {
                onRejected(new InvalidOperationException("Expected a promise but got null (from a handler or a promise list)."));
                return;
            }
            var own = promise as Promise;
            if (own != null)
            {
                own.core.Listen(onResolved, onRejected, onProgress);
            }
            else
            {
                promise.Then(onResolved, onRejected, onProgress);
            }
        }

        internal static Func<IPromise> AsStep(Action onResolved)
        {
            if (onResolved == null)
            {
                return null;
            }
            return () =>
            {
                onResolved();
                return Resolved();
            };
        }

        internal static Func<Exception, IPromise> AsHandler(Action<Exception> onRejected)
        {
            if (onRejected == null)
            {
                return null;
            }
            return ex =>
            {
                onRejected(ex);
                return Resolved();
            };
        }

        private void ReportUnhandled(Promise chain)
        {
            chain.core.Listen(null, ex => PropagateUnhandledException(this, ex), null);
        }

        internal static void PropagateUnhandledException(object sender, Exception ex)
        {
            var handler = UnhandledException;
            if (handler != null)
            {
                handler(sender, new ExceptionEventArgs(ex));
            }
        }
    }
}
