/*
 * Supplies bookstore data from a remote API behind the IRemoteBookStoreDataSource interface, with
 * a disabled variant that always rejects. The remote source reports itself enabled while the
 * internet is reachable. It sends a get-all-books request, takes the "bookstore" object from the
 * response JSON, writes that object indented to a cache file and deserializes it into
 * BookStoreData. A blank or unparsed response yields an empty BookStoreData, while exceptions from
 * parsing, the file write or the deserializer reject the promise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Networking;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.BookStore {
    public class NullRemoteBookStoreDataSource : IRemoteBookStoreDataSource
    {
        public bool IsEnabled { get { return false; } }

        public IPromise<BookStoreData> GetBookStoreDataAsync()
        {
            // Never performs a request; callers get a rejected promise naming this type and the
            // method.
            return Promise<BookStoreData>.Rejected(new NotSupportedException(String.Format("{0} does not support {1}", GetType().Name, nameof(GetBookStoreDataAsync))));
        }
    }

	public class RemoteBookStoreDataSource : IRemoteBookStoreDataSource
	{
	    public bool IsEnabled { get { return InternetStatus.IsAvailable; } }

        public RemoteBookStoreDataSource(
            IRemoteApiRequestFactory requestFactory,
            IRemoteApiRequestSender requestSender,
            IJsonDeserializer<BookStoreData> bookStoreDataDeserializer,
            string bookStoreJsonCachePath)
        {
            _requestFactory = requestFactory;
            _requestSender = requestSender;
            _bookStoreDataDeserializer = bookStoreDataDeserializer;
            _bookStoreJsonCachePath = bookStoreJsonCachePath;
        }

        public IPromise<BookStoreData> GetBookStoreDataAsync()
        {
            var result = new Promise<BookStoreData>();

            var allBooksRequest = _requestFactory.CreateGetAllBooksRequest();

            // The promise is only settled from this callback; if the sender never calls back, it
            // stays pending.
            _requestSender.Send(allBooksRequest, (response) =>
            {
                BookStoreData bookStoreData;
                try
                {
                    // Reading, caching and deserializing all happen in this call, so any exception
                    // they throw becomes the rejection below.
                    bookStoreData = ReadBookStoreDataFromResponseJson(response.JsonString);
                }
                catch (Exception e)
                {
                    result.Reject(e);
                    return;
                }

                result.Resolve(bookStoreData);
            });

            return result;
        }

        private readonly IRemoteApiRequestFactory _requestFactory;
        private readonly IRemoteApiRequestSender _requestSender;
        private readonly IJsonDeserializer<BookStoreData> _bookStoreDataDeserializer;
        private readonly string _bookStoreJsonCachePath;

        private BookStoreData ReadBookStoreDataFromResponseJson(string responseJsonString)
        {
            if (String.IsNullOrWhiteSpace(responseJsonString))
            {
                // A blank response is logged and returned as empty data rather than rejected.
                return CreateErrorResponseBookStoreData(responseJsonString);
            }

            var responseJson = JToken.Parse(responseJsonString);
            if (responseJson == null)
            {
                return CreateErrorResponseBookStoreData(responseJsonString);
            }

            var bookStoreJson = responseJson.Value<JObject>("bookstore");
            
            // Written before deserializing, so the cache file is updated even when deserialization
            // then throws.
            CacheBookStoreJson(bookStoreJson);

            var bookStoreData = _bookStoreDataDeserializer.FromJson(bookStoreJson);
            return bookStoreData;
        }

        private BookStoreData CreateErrorResponseBookStoreData(string responseJsonString)
        {
            Debug.LogError($"{GetType()} unable to read books JSON from remote response: {responseJsonString}");
            // No books, no sections and a timestamp of 0 ms since the epoch.
            return new BookStoreData(new List<Book>(), new List<BookStoreSection>(), Timestamp.FromEpochMs(0));
        }

        private void CacheBookStoreJson(JObject bookStoreJson)
        {
            // File.WriteAllText replaces any existing cache file at this path.
            File.WriteAllText(_bookStoreJsonCachePath, bookStoreJson.ToString(Formatting.Indented));
        }
	}
}
