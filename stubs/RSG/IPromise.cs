// Stand-in for the RSG C# promise library (outside code).
using System;
using System.Collections.Generic;

namespace RSG
{
    /// <summary>
    /// A promise that eventually resolves without a value or is rejected with an exception.
    /// </summary>
    public interface IPromise
    {
        /// <summary>
        /// Debug ID of this promise
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Sets a debugging name and returns the same promise.
        /// </summary>
        IPromise WithName(string name);

        /// <summary>
        /// Ends a chain. A rejection that reaches Done without onRejected, or an exception thrown
        /// by a Done handler, is reported through Promise.UnhandledException.
        /// </summary>
        void Done(Action onResolved, Action<Exception> onRejected);
        void Done(Action onResolved);
        void Done();

        /// <summary>
        /// The returned promise resolves once onRejected has handled a rejection, or at once when
        /// this promise resolves.
        /// </summary>
        IPromise Catch(Action<Exception> onRejected);

        IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved);
        IPromise Then(Func<IPromise> onResolved);
        IPromise Then(Action onResolved);
        IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved, Func<Exception, IPromise<ConvertedT>> onRejected);
        IPromise Then(Func<IPromise> onResolved, Action<Exception> onRejected);
        IPromise Then(Action onResolved, Action<Exception> onRejected);
        IPromise<ConvertedT> Then<ConvertedT>(Func<IPromise<ConvertedT>> onResolved, Func<Exception, IPromise<ConvertedT>> onRejected, Action<float> onProgress);
        IPromise Then(Func<IPromise> onResolved, Action<Exception> onRejected, Action<float> onProgress);
        IPromise Then(Action onResolved, Action<Exception> onRejected, Action<float> onProgress);

        /// <summary>
        /// Resolves once every promise from chain resolves; rejects on the first rejection.
        /// </summary>
        IPromise ThenAll(Func<IEnumerable<IPromise>> chain);
        IPromise<IEnumerable<ConvertedT>> ThenAll<ConvertedT>(Func<IEnumerable<IPromise<ConvertedT>>> chain);

        /// <summary>
        /// Runs the functions from chain one after another, each starting when the previous
        /// promise resolves.
        /// </summary>
        IPromise ThenSequence(Func<IEnumerable<Func<IPromise>>> chain);

        /// <summary>
        /// Settles with whichever promise from chain settles first.
        /// </summary>
        IPromise ThenRace(Func<IEnumerable<IPromise>> chain);
        IPromise<ConvertedT> ThenRace<ConvertedT>(Func<IEnumerable<IPromise<ConvertedT>>> chain);

        /// <summary>
        /// onComplete runs whether this promise resolves or rejects; the outcome passes through.
        /// </summary>
        IPromise Finally(Action onComplete);

        /// <summary>
        /// Runs after either outcome and ignores any exception.
        /// </summary>
        IPromise ContinueWith(Func<IPromise> onComplete);
        IPromise<ConvertedT> ContinueWith<ConvertedT>(Func<IPromise<ConvertedT>> onComplete);

        IPromise Progress(Action<float> onProgress);
    }
}
