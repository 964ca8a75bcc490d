/*
 * Each public method pairs one remote API call with a log event key from LogEventKeyConstants and
 * passes its parameters to Create as alternating name and value arguments. Create packs those
 * pairs into a JObject and wraps it with the key in an AdminBackendRequest. Nothing reaches the
 * backend until that request's Send is called. Methods without parameters produce a request whose
 * attributes are an empty object.
 */
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using ZALVITIX.Mobile.GameSparks;

namespace ZALVITIX.Mobile.AdminBackend
{
    /// <summary>
    /// Builds the admin backend's log event requests: an event key and its attributes.
    /// Timestamps are sent as Unix milliseconds.
    /// </summary>
    public class AdminBackendRequestFactory : IRemoteApiRequestFactory
    {
        public IRemoteApiRequest CreateRefreshStorePropertiesRequest()
        {
            return Create(LogEventKeyConstants.StoreGetProperties);
        }

        public IRemoteApiRequest CreateRefreshWalletRequest()
        {
            return Create(LogEventKeyConstants.WalletRefresh);
        }

        public IRemoteApiRequest CreateSendMutationQueueRequest(string queueJsonString, Timestamp timestamp)
        {
            // The queue arrives as a string, so JToken.FromObject stores it as a JSON string
            // value, not a nested object: a queue of [1] is sent as "queue":"[1]".
            return Create(LogEventKeyConstants.WalletSendMutationQueue, "queue", queueJsonString, "timestamp", timestamp.ToEpochMs());
        }

        public IRemoteApiRequest CreateGenerateKeysRequest(int amount)
        {
            return Create(LogEventKeyConstants.WalletGenerateKeys, "amount", amount);
        }

        public IRemoteApiRequest CreateSyncKeyGenerationTimeRequest(long timestamp)
        {
            // This timestamp is already a long and goes out unchanged, unlike the Timestamp
            // arguments elsewhere, which ToEpochMs converts first.
            return Create(LogEventKeyConstants.WalletSyncKeyGenerationTime, "timestamp", timestamp);
        }

        public IRemoteApiRequest CreateGetAllOffersRequest()
        {
            return Create(LogEventKeyConstants.StoreGetOffers);
        }

        public IRemoteApiRequest CreateMakeFakePurchaseRequest(string productID)
        {
            return Create(LogEventKeyConstants.StoreFakePurchase, "productId", productID);
        }

        public IRemoteApiRequest CreateGetAllBooksRequest()
        {
            return Create(LogEventKeyConstants.BookGetAll);
        }

        public IRemoteApiRequest CreateStartChapterRequest(string chapterID, string bookID)
        {
            return Create(LogEventKeyConstants.ChapterStart, "chapterId", chapterID, "bookId", bookID);
        }

        public IRemoteApiRequest CreateRestartChapterRequest(string chapterID, string bookID)
        {
            return Create(LogEventKeyConstants.ChapterRestart, "chapterId", chapterID, "bookId", bookID);
        }

        public IRemoteApiRequest CreateFinishChapterRequest(string chapterID, string bookID)
        {
            return Create(LogEventKeyConstants.ChapterFinish, "chapterId", chapterID, "bookId", bookID);
        }

        public IRemoteApiRequest CreateSelectOptionRequest(string optionID, string premiumTierID, string chapterID, string bookID)
        {
            // When premiumTierID is null, Create stores a JSON null under premiumTierId instead of
            // leaving the key out, so the backend always gets all four keys.
            return Create(LogEventKeyConstants.ChapterSelectOption, "optionId", optionID, "premiumTierId", premiumTierID, "chapterId", chapterID, "bookId", bookID);
        }

        public IRemoteApiRequest CreateGetAllBookStatesRequest()
        {
            return Create(LogEventKeyConstants.BookStateGetAll);
        }

        public IRemoteApiRequest CreateGetBookStateRequest(string bookID)
        {
            return Create(LogEventKeyConstants.BookStateGet, "bookId", bookID);
        }

        public IRemoteApiRequest CreateSaveBookStateRequest(string bookStateJsonString, string bookID)
        {
            // As with the mutation queue, the state JSON travels as an escaped string inside the
            // attributes object.
            return Create(LogEventKeyConstants.BookStateSaveBook, "state", bookStateJsonString, "bookId", bookID);
        }

        public IRemoteApiRequest CreateSaveChapterStateRequest(string chapterStateJsonString, string chapterID, string bookID, Timestamp bookTimestamp)
        {
            // The chapter's timestamp is the book's timestamp, converted to epoch milliseconds
            // like the others.
            return Create(LogEventKeyConstants.BookStateSaveChapter, "state", chapterStateJsonString, "chapterId", chapterID, "bookId", bookID, "timestamp", bookTimestamp.ToEpochMs());
        }

        public IRemoteApiRequest CreateResetBookStateRequest(string bookID, Timestamp timestamp)
        {
            return Create(LogEventKeyConstants.BookStateReset, "bookId", bookID, "timestamp", timestamp.ToEpochMs());
        }

        public IRemoteApiRequest CreateClearAllBookStatesRequest()
        {
            return Create(LogEventKeyConstants.BookStateClearAll);
        }

        public IRemoteApiRequest CreatePushRegistrationRequest(string pushID)
        {
            return Create(LogEventKeyConstants.PushRegister, "pushId", pushID);
        }

        public IRemoteApiRequest CreatePushDeregistrationRequest(string registrationID)
        {
            return Create(LogEventKeyConstants.PushDeregister, "registrationId", registrationID);
        }

        public IRemoteApiRequest CreateUpdateVersionRequest()
        {
            return Create(LogEventKeyConstants.VersionUpdate);
        }

        /// <summary>
        /// Attributes come as name, value pairs.
        /// </summary>
        private static IRemoteApiRequest Create(string eventKey, params object[] attributes)
        {
            var json = new JObject();
            // The arguments must come in pairs. With an odd count, attributes[i + 1] reads past
            // the end and throws. With no arguments the loop is skipped. Example: Create(key,
            // "chapterId", "c1", "bookId", "b1") adds chapterId at i = 0, adds bookId at i = 2,
            // and stops at i = 4, giving {"chapterId":"c1","bookId":"b1"}.
            for (int i = 0; i < attributes.Length; i += 2)
            {
                // Each name must be a string, or the cast throws. A name given twice makes
                // JObject.Add throw, because a property with that name already exists. Null values
                // are turned into JSON null here rather than being passed to JToken.FromObject.
                json.Add((string)attributes[i], attributes[i + 1] == null ? null : JToken.FromObject(attributes[i + 1]));
            }
            // The request keeps this JObject and serializes it without indentation only when it is
            // sent or printed.
            return new AdminBackendRequest(eventKey, json);
        }
    }
}
