using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using RSG;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ZALVITIX.Mobile.AdminBackend
{
    /// <summary>
    /// Subclasses make the HTTP request; this base parses the response and writes the cache file.
    /// </summary>
    public abstract class CachedCollectionSourceBase<T> : ITimestampedCollectionSource<T> where T : class
    {
        protected readonly IJsonDeserializer<T> _itemDeserializer;
        protected readonly string _collectionJsonCachePath;

        public CachedCollectionSourceBase(IJsonDeserializer<T> itemDeserializer, string collectionJsonCachePath)
        {
            _itemDeserializer = itemDeserializer;
            _collectionJsonCachePath = collectionJsonCachePath;
        }

        public virtual IPromise<TimestampedCollection<T>> GetAvailableDataAsync()
        {
            var promise = new Promise<TimestampedCollection<T>>();

            // Download JSON and fire promise rejection if the download fails immediately
            SendRemoteRequestWithPromise(promise);
            // A promise settled inside the call above still reaches handlers attached later by the
            // caller.
            return promise;
        }

        /// <summary>
        /// Override this method to launch the async HTTP request, handle the response, 
        /// call CacheDataJson if successful and resolve the given promise with data or reject it with the relevant error. 
        /// </summary>
        protected abstract void SendRemoteRequestWithPromise(Promise<TimestampedCollection<T>> promise);

        /// <summary>
        /// Perform extraction of the promised data from the given JSON in the implementing source type. 
        /// </summary>
        protected abstract TimestampedCollection<T> GetTimestampCollectionFromResponseJson(JToken responseJson);

        /// <summary>
        /// Blank input or a null parse result gives an empty collection and a logged error instead
        /// of calling the subclass.
        /// </summary>
        protected TimestampedCollection<T> ReadCollectionFromResponseJson(string responseJsonString)
        {
            if (string.IsNullOrWhiteSpace(responseJsonString))
            {
                return CreateEmptyCollectionForErrorResponse(responseJsonString);
            }

            var responseJson = JToken.Parse(responseJsonString);
            if (responseJson == null)
            {
                return CreateEmptyCollectionForErrorResponse(responseJsonString);
            }

            return GetTimestampCollectionFromResponseJson(responseJson);
        }

        protected void CacheDataJson(JToken dataJson)
        {
            // Null data leaves the existing cache untouched.
            if (dataJson == null)
                return;

            // Indented so the cache file stays readable.
            var dataJsonString = dataJson.ToString(ZALVITIX.Core.Json.Formatting.Indented);
            // Replaces any existing cache file; an error, such as a missing directory, is not
            // caught here.
            File.WriteAllText(_collectionJsonCachePath, dataJsonString);
        }

        private TimestampedCollection<T> CreateEmptyCollectionForErrorResponse(string responseJsonString)
        {
            Debug.LogError($"{GetType()} unable to read data object JSON from response: {responseJsonString}");

            // Only Collection is set; every other member keeps its default.
            return new TimestampedCollection<T>()
            {
                Collection = new List<T>(),
            };
        }
    }
}
