/*
 * Each public save call gets a matching request from the factory and sends it through one
 * pipeline: the sender's callback settles a new promise, rejecting it with an exception built from
 * the response errors or resolving it, and a final Then wraps the response's JSON string in a
 * JsonResponse. IsEnabled mirrors InternetStatus.IsAvailable, but the request methods do not check
 * it themselves. Error parsing turns error code 3 into InvalidTimestampException so callers can
 * catch that case separately from other failures.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Networking;
using RSG;

namespace ZALVITIX.GraphicNovel.SaveState
{
    /// <summary>
    ///     Controller for communication with remote save API
    /// </summary>
    public class RemoteSaveStateController : IRemoteSaveStateController
    {
        /// <summary>
        /// Value of the "code" field in the errors JSON that ReadResponseErrors maps to
        /// InvalidTimestampException.
        /// </summary>
        private const int _invalidTimestampErrorCode = 3;

        private readonly IRemoteApiRequestFactory _remoteApiRequestFactory;

        private readonly IRemoteApiRequestSender _remoteApiRequestSender;

        public RemoteSaveStateController(IRemoteApiRequestFactory remoteApiRequestFactory,
            IRemoteApiRequestSender remoteApiRequestSender)
        {
            _remoteApiRequestFactory = remoteApiRequestFactory;
            _remoteApiRequestSender = remoteApiRequestSender;
        }

        public bool IsEnabled
        {
            get { return InternetStatus.IsAvailable; }
        }

        public IPromise<JsonResponse> GetAllBookSaveStatesAsync()
        {
            var request = _remoteApiRequestFactory.CreateGetAllBookStatesRequest();

            return SendRequestAndReadJsonResponseAsync(request);
        }

        public IPromise<JsonResponse> GetBookSaveStateAsync(string bookID)
        {
            var request = _remoteApiRequestFactory.CreateGetBookStateRequest(bookID);

            return SendRequestAndReadJsonResponseAsync(request);
        }

        public IPromise<JsonResponse> SaveBookStateAsync(string bookStateJsonString, string bookID)
        {
            var request = _remoteApiRequestFactory.CreateSaveBookStateRequest(bookStateJsonString, bookID);

            return SendRequestAndReadJsonResponseAsync(request);
        }

        public IPromise<JsonResponse> SaveChapterStateAsync(string chapterStateJsonString, string chapterID,
            string bookID, Timestamp bookTimestamp)
        {
            var request = _remoteApiRequestFactory.CreateSaveChapterStateRequest(chapterStateJsonString, chapterID,
                bookID, bookTimestamp);

            return SendRequestAndReadJsonResponseAsync(request);
        }

        public IPromise<JsonResponse> ResetBookStateAsync(string bookID, Timestamp timestamp)
        {
            var request = _remoteApiRequestFactory.CreateResetBookStateRequest(bookID, timestamp);

            return SendRequestAndReadJsonResponseAsync(request);
        }

        private IPromise<JsonResponse> SendRequestAndReadJsonResponseAsync(IRemoteApiRequest request)
        {
            // Only resolved responses reach the Then; a rejection from SendRemoteApiRequestAsync
            // skips JsonResponse construction and passes straight to the caller's Catch.
            return SendRemoteApiRequestAsync(request)
                .Then(response => new JsonResponse(response.JsonString));
        }

        private IPromise<IRemoteApiResponse> SendRemoteApiRequestAsync(IRemoteApiRequest request)
        {
            var promise = new Promise<IRemoteApiResponse>();

            // The promise is settled only inside this callback, so if the sender never invokes it
            // the returned promise stays pending.
            _remoteApiRequestSender.Send(request, (response) =>
            {
                if (response.HasErrors)
                {
                    promise.Reject(ReadResponseErrors(response));
                }
                else
                {
                    promise.Resolve(response);
                }
            });

            return promise;
        }

        private IPromise<T> GetNoInternetRejectedPromise<T>()
        {
            return Promise<T>.Rejected(new System.Exception("No internet connection."));
        }

        private System.Exception ReadResponseErrors(IRemoteApiResponse response)
        {
            // Connectivity failures are checked first, so they are reported without trying to
            // parse ErrorsJsonString.
            if (response.IsNoInternetResponse)
            {
                return new System.Exception("No internet connection");
            }

            // This assumes ErrorsJsonString is a JSON object with an integer "code"; if it cannot
            // be parsed, the raw errors string is kept as the message.
            JToken errors;
            try
            {
                errors = JToken.Parse(response.ErrorsJsonString);
            }
            catch (System.Exception)
            {
                return new System.Exception(response.ErrorsJsonString);
            }

            // Example: errors {"code": 3} yield InvalidTimestampException, while {"code": 5} falls
            // through to a generic exception carrying the raw JSON.
            if (errors.Value<int>("code") == _invalidTimestampErrorCode)
            {
                return new InvalidTimestampException();
            }

            return new System.Exception(response.ErrorsJsonString);
        }

        public IPromise<JsonResponse> FinishChapterAsync(string bookID, string chapterID)
        {
            var request = _remoteApiRequestFactory.CreateFinishChapterRequest(bookID, chapterID);

            return SendRequestAndReadJsonResponseAsync(request);
        }
    }
}
