/*
 * Decides which book store data is current. On the first request it reads the persistent copy and
 * the streaming-assets copy, keeps the one with the later timestamp, and caches it.
 * RefreshBookStoreAsync asks the remote source and replaces the cache only when the remote
 * timestamp is newer.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using ZALVITIX.Mobile.Networking;
using RSG;
using System;

namespace ZALVITIX.GraphicNovel.BookStore
{
    // Container class that fetches book store data from its existing data sources.
    // It handles refreshing data from remote sources and stores the most updated data in memory.
    public class BookStoreDataSource
    {
        readonly string _persistentDataJsonUrl;
        readonly string _streamingAssetsJsonUrl;
        readonly IRemoteBookStoreDataSource _remoteDataSource;
        readonly IJsonDeserializer<BookStoreData> _bookStoreDataDeserializer;

        /// <summary>
        /// Null until the first GetBookStoreData call or a remote fetch fills it. After that, both
        /// the getter and the refresh compare against it.
        /// </summary>
        private BookStoreData _latestLocalBookStoreData;

        public BookStoreDataSource(
            string persistentDataJsonUrl,
            string streamingAssetsJsonUrl,
            IRemoteBookStoreDataSource remoteDataSource,
            IJsonDeserializer<BookStoreData> bookStoreDataDeserializer)
        {
            _persistentDataJsonUrl = persistentDataJsonUrl;
            _streamingAssetsJsonUrl = streamingAssetsJsonUrl;
            _remoteDataSource = remoteDataSource;
            _bookStoreDataDeserializer = bookStoreDataDeserializer;
        }

        public BookStoreData GetBookStoreData()
        {
            // Local files are read only while the cache is empty, so once a remote fetch fills it
            // they are never read.
            if (_latestLocalBookStoreData == null)
            {
                _latestLocalBookStoreData = GetLatestBookStoreData(
                    ReadLocalBookStoreJsonAtUrl(_persistentDataJsonUrl),
                    ReadLocalBookStoreJsonAtUrl(_streamingAssetsJsonUrl)
                );
            }
            return _latestLocalBookStoreData;
        }

        public IPromise<bool> RefreshBookStoreAsync()
        {
            // With no internet or a disabled remote source, the promise resolves to false at once
            // and the cache is untouched.
            if (!InternetStatus.IsAvailable || !_remoteDataSource.IsEnabled)
                return Promise<bool>.Resolved(false);

            return _remoteDataSource.GetBookStoreDataAsync()
                .Then(bookStoreData => HandleRemoteBookStoreFetch(bookStoreData));
        }

        private BookStoreData ReadLocalBookStoreJsonAtUrl(string url)
        {
            JToken jsonData = null;

            // A missing file or empty text yields empty data, which loses every timestamp
            // comparison.
            if (FileUtils.Exists(url))
            {
                var jsonString = FileUtils.ReadAllText(url);
                if (!String.IsNullOrEmpty(jsonString))
                {
                    jsonData = JToken.Parse(jsonString);
                }
            }

            return jsonData != null ? _bookStoreDataDeserializer.FromJson(jsonData) : BookStoreData.CreateEmpty();
        }

        private BookStoreData GetLatestBookStoreData(params BookStoreData[] dataList)
        {
            var result = BookStoreData.CreateEmpty();
            foreach (var data in dataList)
            {
                // Uses a strict comparison, so on equal timestamps the earlier argument wins,
                // which is the persistent copy. If both are empty, the epoch-zero empty result is
                // returned.
                if (data.Timestamp > result.Timestamp)
                {
                    result = data;
                }
            }
            return result;
        }

        // Returns whether the fetched data is updated + the most updated data is cached.
        private bool HandleRemoteBookStoreFetch(BookStoreData remoteBookStoreData)
        {
            // A null fetch reports no update and keeps the cache.
            if(remoteBookStoreData == null)
            {
                return false;
            }

            // The remote data is cached only when it is newer; the result reports whether
            // it was newer.
            bool isNewData = _latestLocalBookStoreData == null || _latestLocalBookStoreData.Timestamp < remoteBookStoreData.Timestamp;
            if (isNewData)
            {
                _latestLocalBookStoreData = remoteBookStoreData;
            }

            return isNewData;
        }
    }
}
