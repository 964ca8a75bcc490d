/*
 * Loads a typed collection either from a remote source or from the newer of two local sources, and
 * passes every loaded collection to the DataUpdated event before returning it.
 * GetAvailableDataAsync chooses the path: with forceRemoteRefresh it asks only the remote source,
 * otherwise it waits for the persistent and streaming-assets sources and keeps whichever has the
 * later timestamp. Both paths end in OnDataUpdated, so subscribers are notified inside the same
 * promise chain that resolves the caller. Refresh runs the remote path without returning anything
 * and only logs how it ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.Mobile.AdminBackend
{
    public class DataModel<T> where T : class
    {
        private readonly ITimestampedCollectionSource<T> _persistentDataSource;
        private readonly ITimestampedCollectionSource<T> _streamingAssetsDataSource;
        private readonly ITimestampedCollectionSource<T> _remoteDataSource;

        public event Action<IEnumerable<T>> DataUpdated;

        public DataModel(ITimestampedCollectionSource<T> persistentDataSource,
            ITimestampedCollectionSource<T> streamingAssetsDataSource, ITimestampedCollectionSource<T> remoteDataSource)
        {
            _persistentDataSource = persistentDataSource;
            _streamingAssetsDataSource = streamingAssetsDataSource;
            _remoteDataSource = remoteDataSource;
        }

        public IPromise<IEnumerable<T>> GetAvailableDataAsync(bool forceRemoteRefresh = false)
        {
            return forceRemoteRefresh ? GetRemoteDataAsync() : GetLocalDataAsync();
        }

        public void Refresh()
        {
            // Done ends the chain here, so a failed remote fetch is only logged and reaches no
            // caller.
            GetRemoteDataAsync().Done(
                books => { Debug.Log("Successfully refreshed available " + typeof(T) + "."); },
                ex => { Debug.LogError("Error refreshing " + typeof(T) + ": " + ex); });
        }

        private IPromise<IEnumerable<T>> GetRemoteDataAsync()
        {
            Debug.Log("Fetching remote " + typeof(T) + " collection");
            return _remoteDataSource.GetAvailableDataAsync()
                .Then(remoteData =>
                {
                    return OnDataUpdated(remoteData.Collection);
                });
        }

        private IPromise<IEnumerable<T>> GetLocalDataAsync()
        {
            Debug.Log("Using local " + typeof(T) + " collection");
            // Both local reads must resolve; if either rejects, All rejects and DataUpdated is not
            // raised.
            return Promise<TimestampedCollection<T>>.All(
                    _persistentDataSource.GetAvailableDataAsync(),
                    _streamingAssetsDataSource.GetAvailableDataAsync()
                )
                .Then(collections => GetNewestCollection(collections))
                .Then(newestLocalData => OnDataUpdated(newestLocalData.Collection));
        }

        /// <summary>
        /// Starts from an empty placeholder stamped at epoch 0 and keeps only strictly newer
        /// collections, so on a tie the earlier one stays; with timestamps 5 and 9 the second wins,
        /// and if both are 0 the empty placeholder is returned.
        /// </summary>
        private TimestampedCollection<T> GetNewestCollection(IEnumerable<TimestampedCollection<T>> collections)
        {
            var newestCollection = new TimestampedCollection<T>
            {
                Timestamp = Timestamp.FromEpochMs(0),
                Collection = new List<T>()
            };
            foreach (var collection in collections)
            {
                if (collection.Timestamp > newestCollection.Timestamp)
                {
                    newestCollection = collection;
                }
            }

            return newestCollection;
        }

        /// <summary>
        /// The event fires before the data is returned, so subscribers see the collection before
        /// later continuations of the promise run.
        /// </summary>
        private IEnumerable<T> OnDataUpdated(IEnumerable<T> data)
        {
            DataUpdated?.Invoke(data);
            return data;
        }
    }
}
