/*
 * Reads a JSON manifest file from disk and turns it into a timestamped collection inside an
 * already resolved promise. A missing or empty file yields an empty collection stamped at epoch 0,
 * which DataModel then treats as the oldest possible data. Otherwise the array under the
 * configured key is deserialized entry by entry, and the manifest's "timestamp" field supplies the
 * collection's age in epoch milliseconds.
 */
using System.Collections.Generic;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.Mobile.AdminBackend
{
    public class LocalDataSource<T> : ITimestampedCollectionSource<T> where T : class
    {
        private readonly string _manifestJsonUrl;
        private readonly IJsonDeserializer<T> _jsonDeserializer;
        private readonly string _jsonKeyString;

        public LocalDataSource(string manifestJsonUrl, IJsonDeserializer<T> jsonDeserializer, string jsonKeyString)
        {
            _manifestJsonUrl = manifestJsonUrl;
            _jsonDeserializer = jsonDeserializer;
            _jsonKeyString = jsonKeyString;
        }

        /// <summary>
        /// The file is read and parsed on the calling thread, so any exception from reading or
        /// parsing is thrown from this method rather than turning into a rejected promise.
        /// </summary>
        public IPromise<TimestampedCollection<T>> GetAvailableDataAsync()
        {
            string localJson = null;
            if (FileUtils.Exists(_manifestJsonUrl))
            {
                localJson = FileUtils.ReadAllText(_manifestJsonUrl);
            }

            if (string.IsNullOrEmpty(localJson))
            {
                return Promise<TimestampedCollection<T>>.Resolved(new TimestampedCollection<T>
                {
                    Collection = new List<T>(),
                    Timestamp = Timestamp.FromEpochMs(0)
                });
            }

            var data = ReadDataFromManifestJson(localJson);
            return Promise<TimestampedCollection<T>>.Resolved(data);
        }

        private TimestampedCollection<T> ReadDataFromManifestJson(string jsonString)
        {
            var collection = new List<T>();
            var manifestJson = JToken.Parse(jsonString);
            if (manifestJson == null)
            {
                Debug.LogError(
                    $"{GetType()} unable to read data JSON from path {_manifestJsonUrl}");
                return new TimestampedCollection<T>
                {
                    Collection = collection,
                    Timestamp = Timestamp.FromEpochMs(0)
                };
            }

            // If no array is found under the key, the collection stays empty but the timestamp
            // below is still read.
            var dataArray = manifestJson.Value<JArray>(_jsonKeyString);
            if (dataArray != null)
            {
                foreach (var jEntry in dataArray)
                {
                    var data = _jsonDeserializer.FromJson(jEntry);
                    // Entries the deserializer returns null for are skipped, so the result can be
                    // shorter than the JSON array.
                    if (data != null)
                    {
                        collection.Add(data);
                    }
                }
            }

            // Read in milliseconds since the epoch, the unit that Timestamp.FromEpochMs expects.
            var timestampEpoch = manifestJson.Value<long>("timestamp");
            return new TimestampedCollection<T>
            {
                Collection = collection,
                Timestamp = Timestamp.FromEpochMs(timestampEpoch)
            };
        }
    }
}
