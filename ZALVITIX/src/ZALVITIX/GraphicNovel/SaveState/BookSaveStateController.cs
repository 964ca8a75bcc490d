/*
 * Keeps each book's save state as full JSON in player prefs under a per-book key, plus one shared
 * metadata JSON mirrored in _bookSaveStateMetadata, and syncs changes with a remote save service.
 * Local writes happen first and synchronously. The matching remote request then runs at once or is
 * queued behind one already in flight, so at most one save, chapter or reset request is
 * outstanding. Server timestamps from replies are stored in the saved JSON and in
 * _latestBookTimestamps, and are sent with later requests. Refreshes overwrite local data only
 * when the server copy's timestamp is newer, then raise BookSaveStateUpdatedFromServer.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.IO;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.SaveState
{
    public class BookSaveStateController
    {
        public BookSaveStateController(IRemoteSaveStateController remoteSaveStateController,
                                       IJsonDeserializer<BookSaveState> bookSaveStateDetailDeserializer,
                                       IJsonDeserializer<BookSaveStateMetadata> bookSaveStateMetadataDeserializer,
                                       IJsonWriter serializer)
        {
            _remoteSaveStateController = remoteSaveStateController;
            _bookSaveStateDetailDeserializer = bookSaveStateDetailDeserializer;
            _bookSaveStateMetadataDeserializer = bookSaveStateMetadataDeserializer;
            _serializer = serializer;

            _bookSaveStateMetadata = new Dictionary<string, BookSaveStateMetadata>();
            _pendingRemoteUpdateTasks = new Queue<Action>();
            _latestBookTimestamps = new Dictionary<string, Timestamp>();

            // Metadata is loaded here so that HasSaveStateForBook, which needs a metadata entry,
            // gives correct answers right after construction.
            LoadMetadata();
        }

        /// <summary>
        /// Raised with the book ID after a newer server copy has replaced the local save state.
        /// </summary>
        public event Action<string> BookSaveStateUpdatedFromServer;

        /// <summary>
        /// Resolves with the number of books the server listed, excluding the dataVersion key, not
        /// the number actually replaced. With remote saving disabled it resolves 0 without a
        /// request. Any fetch or update failure is logged and also resolves 0.
        /// </summary>
        public IPromise<int> RefreshBookSaveStatesAsync()
        {
            if (!_remoteSaveStateController.IsEnabled)
            {
                return Promise<int>.Resolved(0);
            }
            return
                _remoteSaveStateController.GetAllBookSaveStatesAsync()
                                          .Then(jsonResponse =>
                                          {
                                              return CheckAndUpdateAllBookStatesAsync(jsonResponse.JsonString);
                                          })
                                          .Catch(ex =>
                                          {
                                              Debug.LogWarning("Error fetching remote book save states: " + ex);
                                              return 0;
                                          });
        }

        /// <summary>
        /// Fetches one book without checking IsEnabled. The local copy is replaced only if the
        /// server timestamp is newer. Failures reject the returned promise.
        /// </summary>
        public IPromise RefreshBookSaveStateAsync(string bookID)
        {
            return
                _remoteSaveStateController.GetBookSaveStateAsync(bookID)
                                          .Then(fetchResponse =>
                                          {
                                              HandleGetDetailedBookStateResponse(bookID, fetchResponse.JsonString);
                                          });
        }

        /// <summary>
        /// Only IsPinned, PurchasedPremiumOptions and ChapterCompletionCounts come from the
        /// argument; chapter states and the current chapter stay as stored, or empty for a new
        /// book. The collections are assigned by reference.
        /// </summary>
        public void SaveNonChapterBookState(BookSaveState bookSaveState, string bookID)
        {
            var bookStateToSave = GetOrCreateBookSaveState(bookID);
            bookStateToSave.IsPinned = bookSaveState.IsPinned;
            bookStateToSave.PurchasedPremiumOptions = bookSaveState.PurchasedPremiumOptions;
            bookStateToSave.ChapterCompletionCounts = bookSaveState.ChapterCompletionCounts;

            SaveCurrentBookState(bookStateToSave, bookID);
            // The lambda captures bookStateToSave. A queued send therefore uses this object, with
            // its Timestamp replaced by the latest server timestamp at the moment it runs.
            PerformOrQueueRemoteUpdateTask(() => SendRemoteSaveBookStateRequest(bookStateToSave));
        }

        /// <summary>
        /// Parses the stored JSON on every call, so each caller gets a separate object and its
        /// edits persist only after SaveCurrentBookState. Logs and returns null when the stored
        /// string is empty.
        /// </summary>
        public BookSaveState GetSaveStateDetailForBook(string bookID)
        {
            var saveStateJson = ReadSaveStateJson(bookID);
            if (!string.IsNullOrEmpty(saveStateJson))
            {
                return _bookSaveStateDetailDeserializer.FromJson(JToken.Parse(saveStateJson));
            }
            Debug.LogError("Invalid save state for book: " + bookID);
            return null;
        }

        /// <summary>
        /// Both the metadata entry and the detail key must exist. A detail written without
        /// metadata, or metadata without a detail, counts as no save state.
        /// </summary>
        public bool HasSaveStateForBook(string bookID)
        {
            return _bookSaveStateMetadata.ContainsKey(bookID) &&
                   VersionedPlayerPrefs.HasKey(GetPlayerPrefsKeyForBook(bookID));
        }

        /// <summary>
        /// Clears chapter progress and the current chapter but keeps pinning, purchases and
        /// completion counts, then asks the server to reset. Does nothing for a book with no save
        /// state.
        /// </summary>
        public void ResetSavedProgressForBook(string bookID)
        {
            if (!HasSaveStateForBook(bookID))
            {
                return;
            }
            BookSaveState bookSaveState = GetSaveStateDetailForBook(bookID);
            bookSaveState.CurrentChapterNumber = 0;
            bookSaveState.ChapterSaveStates.Clear();

            SaveCurrentBookState(bookSaveState, bookID);
            _bookSaveStateMetadata[bookID] = GetMetadataFromDetailSaveState(bookSaveState);
            SaveMetadata();

            PerformOrQueueRemoteUpdateTask(() => SendRemoteResetBookStateRequest(bookSaveState));
        }

        /// <summary>
        /// Collects the markers saved in every earlier chapter. For chapter 3 it looks up chapter
        /// numbers 1 and 2, skips any with no state, and unions their markers. Chapter 1, or a book
        /// with no save state, yields an empty list.
        /// </summary>
        public IEnumerable<IMarker> GetMarkerValuesForStartingChapter(Chapter chapter)
        {
            Book book = chapter.Book;
            if (!HasSaveStateForBook(book.ID))
            {
                return new List<IMarker>();
            }
            BookSaveState bookSaveState = GetSaveStateDetailForBook(book.ID);

            IEnumerable<IMarker> markers =
                new List<IMarker>();
            for (int n = 1; n < chapter.Number; n++)
            {
                ChapterSaveState chapterState = bookSaveState.GetChapterSaveState(n);

                if (chapterState == null)
                {
                    continue;
                }

                // Each step re-reads the book JSON through GetMarkerValuesForChapter, using the
                // chapter ID found by chapter number.
                markers = MarkerUtils.CombineMarkersUnion(GetMarkerValuesForChapter(chapterState.SavedEntityID, chapter.Book.ID), markers);
            }

            return markers;
        }

        /// <summary>
        /// Stores the chapter under its chapter ID, moves CurrentChapterNumber to it and pins the
        /// book. Saving chapter 2 while chapters 1 to 3 exist keeps chapter 3's entry and only sets
        /// the current number back to 2.
        /// </summary>
        public void SaveCurrentChapterState(ChapterSaveState chapterSaveState, string chapterID, string bookID)
        {
            var bookSaveState = GetOrCreateBookSaveState(bookID);

            // Starting a new playthrough, clear out the rest of the book save state
            if (chapterSaveState.ChapterNumber == 1)
            {
                bookSaveState.ChapterSaveStates.Clear();
            }

            bookSaveState.ChapterSaveStates[chapterID] = chapterSaveState;
            bookSaveState.CurrentChapterNumber = chapterSaveState.ChapterNumber;
            bookSaveState.IsPinned = true;

            SaveCurrentBookState(bookSaveState, bookID);
            PerformOrQueueRemoteUpdateTask(() => SendRemoteSaveChapterStateRequest(chapterSaveState, bookSaveState));
        }

        /// <summary>
        /// Looks up by chapter ID, not by number. Logs an error and returns null when the book or
        /// the chapter has no state.
        /// </summary>
        public ChapterSaveState GetSaveStateForChapter(string chapterID, string bookID)
        {
            if (!HasSaveStateForBook(bookID))
            {
                Debug.LogErrorFormat("{0} unable to get save state for chapter {1} since there is no save state for book {2}",
                                     GetType(),
                                     chapterID,
                                     bookID);
                return null;
            }
            BookSaveState bookSaveState = GetSaveStateDetailForBook(bookID);
            ChapterSaveState chapterSaveState;
            if (bookSaveState.ChapterSaveStates.TryGetValue(chapterID, out chapterSaveState))
            {
                return chapterSaveState;
            }
            Debug.LogErrorFormat("Book {0} has no save state for chapter {1}", bookID, chapterID);
            return null;
        }

        public bool HasSaveStateForChapter(string chapterID, string bookID)
        {
            if (!HasSaveStateForBook(bookID))
            {
                return false;
            }
            BookSaveState bookSaveState = GetSaveStateDetailForBook(bookID);
            return bookSaveState.ChapterSaveStates.ContainsKey(chapterID);
        }

        /// <summary>
        /// The returned promise settles with the server's finish-chapter reply. The request waits
        /// while another remote update is in flight.
        /// </summary>
        public Promise SaveFinishChapter(string bookID, string chapterID)
        {
            var promise = new Promise();
            PerformOrQueueRemoteUpdateTask(() => SendFinishChapter(bookID, chapterID, promise));

            return promise;
        }

        /// <summary>
        /// A new book gets an empty state in memory only; nothing is written until a caller saves
        /// it.
        /// </summary>
        private BookSaveState GetOrCreateBookSaveState(string bookID)
        {
            return HasSaveStateForBook(bookID) ?
                GetSaveStateDetailForBook(bookID) :
                BookSaveState.CreateEmpty(bookID);
        }

        /// <summary>
        /// Writes the detail JSON and then the full metadata object, so both keys that
        /// HasSaveStateForBook checks exist afterwards.
        /// </summary>
        private void SaveCurrentBookState(BookSaveState bookSaveState, string bookID)
        {
            JToken detailToken = _serializer.ToJson(bookSaveState);
            WriteSaveStateJson(detailToken.ToString(), bookID);
            _bookSaveStateMetadata[bookID] = GetMetadataFromDetailSaveState(bookSaveState);
            SaveMetadata();
        }

        /// <summary>
        /// Walks the bookstates object, where each key is a book ID holding an epoch-millisecond
        /// timestamp. For {"b1":{"timestamp":500},"dataVersion":2} it queues one check for b1 and
        /// resolves 1. Checks are stored as functions so that Promise.Sequence starts each fetch
        /// only after the previous one finishes. A response without bookstates resolves 0.
        /// </summary>
        private IPromise<int> CheckAndUpdateAllBookStatesAsync(string responseJsonString)
        {
            JToken token = JToken.Parse(responseJsonString);
            var bookStatesToken = token.Value<JObject>("bookstates");
            if (bookStatesToken == null)
            {
                return Promise<int>.Resolved(0);
            }

            int count = 0;
            var updatePromises = new List<Func<IPromise>>();

            foreach (var bookState in bookStatesToken)
            {
                if (bookState.Key == "dataVersion")
                {
                    continue;
                }
                string bookID = bookState.Key;
                var bookStateToken = bookState.Value;
                long timestampEpochMs = bookStateToken.Value<long>("timestamp");
                updatePromises.Add(() => CheckAndUpdateBookSaveStateAsync(bookID,
                                                                          Timestamp.FromEpochMs(
                                                                              timestampEpochMs)));
                count++;
            }

            return Promise.Sequence(updatePromises).Then(() => Promise<int>.Resolved(count));
        }

        /// <summary>
        /// Fetches the full state only when the book is missing locally or the server timestamp is
        /// strictly newer than the local metadata timestamp. Equal timestamps skip the fetch.
        /// </summary>
        private IPromise CheckAndUpdateBookSaveStateAsync(string bookID, Timestamp timestamp)
        {
            if (!HasSaveStateForBook(bookID) || timestamp > GetSaveStateMetadataForBook(bookID).Timestamp)
            {
                return _remoteSaveStateController.GetBookSaveStateAsync(bookID)
                                                 .Then(fetchResponse =>
                                                 {
                                                     HandleGetDetailedBookStateResponse(bookID, fetchResponse.JsonString);
                                                 });
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// An empty response, or one without bookState, leaves local data alone. Otherwise the
        /// server copy wins only if its timestamp beats GetTimestampForBook, which prefers the
        /// in-memory latest timestamp over stored metadata.
        /// </summary>
        private void HandleGetDetailedBookStateResponse(string bookID, string responseJsonString)
        {
            var jsonToken = JToken.Parse(responseJsonString);

            if (jsonToken == null || !jsonToken.HasValues)
            {
                return;
            }

            var bookState = jsonToken.Value<JObject>("bookState");
            if (bookState == null)
            {
                return;
            }

            var serverBookSaveState = _bookSaveStateDetailDeserializer.FromJson(bookState);
            var serverBookSaveStateTimestamp = serverBookSaveState.Timestamp;
            if (serverBookSaveStateTimestamp > GetTimestampForBook(bookID))
            {
                // The ID is set to the requested book so that the saved JSON and the metadata
                // entry use the same key.
                serverBookSaveState.SavedEntityID = bookID;
                SaveCurrentBookState(serverBookSaveState, bookID);

                _latestBookTimestamps[bookID] = serverBookSaveState.Timestamp;
                OnBookSaveStateUpdatedFromServer(bookID);
            }
        }

        /// <summary>
        /// Runs the task now when nothing is in flight; otherwise OnFinishRemoteUpdate runs it
        /// later, in arrival order. The senders set _isSendingRemoteUpdate themselves before their
        /// request, and that is what makes later tasks queue.
        /// </summary>
        private void PerformOrQueueRemoteUpdateTask(Action task)
        {
            if (_isSendingRemoteUpdate)
            {
                _pendingRemoteUpdateTasks.Enqueue(task);
            }
            else
            {
                task();
            }
        }

        /// <summary>
        /// Sends the book state as unformatted JSON after swapping in the latest known server
        /// timestamp. On success it stores the timestamp from the reply, and a failure goes to
        /// HandleRemoteUpdateError. The final Then calls OnFinishRemoteUpdate on both branches so
        /// the queue keeps moving.
        /// </summary>
        private void SendRemoteSaveBookStateRequest(BookSaveState bookSaveState)
        {
            string bookID = bookSaveState.SavedEntityID;
            _isSendingRemoteUpdate = true;
            if (_latestBookTimestamps.ContainsKey(bookID))
            {
                bookSaveState.Timestamp = _latestBookTimestamps[bookID];
            }
            var bookSaveStateNonChapterSerializer = new BookSaveStateNonChapterJsonSerializer();
            var saveStateJson = bookSaveStateNonChapterSerializer.ToJson(bookSaveState, null);
            string jsonString = ((saveStateJson)).ToString(Formatting.None);

            _remoteSaveStateController.SaveBookStateAsync(jsonString, bookID)
                                      .Then(jsonResponse =>
                                      {
                                          UpdateBookTimestamp(bookID, ReadTimestampFromJsonResponse(jsonResponse));
                                      })
                                      .Catch(ex =>
                                      {
                                          HandleRemoteUpdateError(ex, bookID);
                                      })
                                      .Then(OnFinishRemoteUpdate, ex =>
                                      {
                                          OnFinishRemoteUpdate();
                                      });
        }

        /// <summary>
        /// Sends only the chapter state JSON along with the book's latest known timestamp; the book
        /// object's own Timestamp is not changed here. Done ends the chain and calls
        /// OnFinishRemoteUpdate after either success or failure.
        /// </summary>
        private void SendRemoteSaveChapterStateRequest(ChapterSaveState chapterSaveState, BookSaveState bookSaveState)
        {
            _isSendingRemoteUpdate = true;
            string bookID = bookSaveState.SavedEntityID;
            Timestamp timestamp = bookSaveState.Timestamp;
            if (_latestBookTimestamps.ContainsKey(bookID))
            {
                timestamp = _latestBookTimestamps[bookID];
            }
            var saveStateJson = _serializer.ToJson(chapterSaveState);
            string jsonString = saveStateJson.ToString(Formatting.None);

            _remoteSaveStateController.SaveChapterStateAsync(jsonString,
                                                             chapterSaveState.SavedEntityID,
                                                             bookID,
                                                             timestamp)
                                      .Then(jsonResponse =>
                                      {
                                          UpdateBookTimestamp(bookSaveState.SavedEntityID, ReadTimestampFromJsonResponse(jsonResponse));
                                      })
                                      .Catch(ex =>
                                      {
                                          HandleRemoteUpdateError(ex, bookSaveState.SavedEntityID);
                                      })
                                      .Done(OnFinishRemoteUpdate, ex =>
                                      {
                                          OnFinishRemoteUpdate();
                                      });
        }

        /// <summary>
        /// Does not set _isSendingRemoteUpdate. After it starts, the next queued or new task can
        /// therefore start before its reply arrives.
        /// </summary>
        private void SendFinishChapter(string bookID, string chapterID, Promise promise)
        {
            _remoteSaveStateController.FinishChapterAsync(bookID, chapterID)
                                      .Done(jsonResponse =>
                                      {
                                          promise.Resolve();
                                      }, ex =>
                                      {
                                          promise.Reject(ex);
                                      });
        }

        /// <summary>
        /// Sends a reset request carrying the latest known timestamp. Completion is handled the
        /// same way as for the book save.
        /// </summary>
        private void SendRemoteResetBookStateRequest(BookSaveState bookSaveState)
        {
            string bookID = bookSaveState.SavedEntityID;
            _isSendingRemoteUpdate = true;
            if (_latestBookTimestamps.ContainsKey(bookID))
            {
                bookSaveState.Timestamp = _latestBookTimestamps[bookID];
            }

            _remoteSaveStateController.ResetBookStateAsync(bookID, bookSaveState.Timestamp)
                                      .Then(jsonResponse =>
                                      {
                                          UpdateBookTimestamp(bookID, ReadTimestampFromJsonResponse(jsonResponse));
                                      })
                                      .Catch(ex =>
                                      {
                                          HandleRemoteUpdateError(ex, bookID);
                                      })
                                      .Then(OnFinishRemoteUpdate, ex =>
                                      {
                                          OnFinishRemoteUpdate();
                                      });
        }

        private void OnFinishRemoteUpdate()
        {
            _isSendingRemoteUpdate = false;
            // Runs queued tasks until one sets the flag again; that task's own completion
            // runs the next one.
            while (!_isSendingRemoteUpdate && _pendingRemoteUpdateTasks.Count > 0)
            {
                _pendingRemoteUpdateTasks.Dequeue()();
            }
        }

        /// <summary>
        /// An InvalidTimestampException triggers a server refresh of the book and then a rejection
        /// with a new message. Any other exception is rejected unchanged.
        /// </summary>
        private IPromise HandleRemoteUpdateError(Exception ex, string bookID)
        {
            var invalidTimestampException = ex as InvalidTimestampException;
            if (!(invalidTimestampException is null))
            {
                Debug.LogWarningFormat(
                    "Received {0} when sending remote save state update for book {1}. Refreshing local save state from server.",
                    typeof(InvalidTimestampException),
                    bookID);
                return RefreshBookSaveStateAsync(bookID)
                    .Then(() =>
                    {
                        return
                            Promise.Rejected(new Exception(
                                                 "Unable to update remote book save state due to invalid tiemstamp. Refreshed local save state from server."));
                    });
            }

            return Promise.Rejected(ex);
        }

        /// <summary>
        /// Re-reads the stored detail rather than using the object that was sent, so edits saved
        /// while the request was in flight are kept and only the timestamp changes. A save state
        /// must be stored for bookID, because GetSaveStateDetailForBook returns null otherwise.
        /// </summary>
        private void UpdateBookTimestamp(string bookID, Timestamp timestamp)
        {
            BookSaveState bookState = GetSaveStateDetailForBook(bookID);
            bookState.Timestamp = timestamp;
            SaveCurrentBookState(bookState, bookState.SavedEntityID);
            _latestBookTimestamps[bookID] = timestamp;
        }

        /// <summary>
        /// Checks in this order: the in-memory latest server timestamp, then stored metadata, then
        /// epoch zero. Any server timestamp above zero therefore beats a book with no local state.
        /// </summary>
        private Timestamp GetTimestampForBook(string bookID)
        {
            Timestamp timestamp = Timestamp.FromEpochMs(0);
            if (_latestBookTimestamps.ContainsKey(bookID))
            {
                timestamp = _latestBookTimestamps[bookID];
            }
            else if (HasSaveStateForBook(bookID))
            {
                timestamp = GetSaveStateMetadataForBook(bookID).Timestamp;
            }
            return timestamp;
        }

        /// <summary>
        /// Logs and returns null when the book has no save state.
        /// </summary>
        private BookSaveStateMetadata GetSaveStateMetadataForBook(string bookID)
        {
            if (!HasSaveStateForBook(bookID))
            {
                Debug.LogErrorFormat("{0} does not have a saved state for book: {1}", GetType(), bookID);
                return null;
            }
            return _bookSaveStateMetadata[bookID];
        }

        /// <summary>
        /// Returns an empty list when the chapter has no state or no episode state; otherwise
        /// returns the episode's own marker collection.
        /// </summary>
        private IEnumerable<IMarker> GetMarkerValuesForChapter(string chapterID, string bookID)
        {
            IEnumerable<IMarker> markers = new List<IMarker>();
            if (HasSaveStateForChapter(chapterID, bookID))
            {
                ChapterSaveState chapterSaveState = GetSaveStateForChapter(chapterID, bookID);
                EpisodeSaveState episodeSaveState = chapterSaveState.EpisodeSaveState;
                if (episodeSaveState != null)
                {
                    markers = episodeSaveState.Markers;
                }
            }
            return markers;
        }

        /// <summary>
        /// For book ID b1 the key is the prefix constant followed by /b1.
        /// </summary>
        private string GetPlayerPrefsKeyForBook(string bookID)
        {
            return _bookPlayerPrefsKeyPrefix + "/" + bookID;
        }

        /// <summary>
        /// Flushes player prefs after every write.
        /// </summary>
        private void WriteSaveStateJson(string jsonString, string bookID)
        {
            VersionedPlayerPrefs.SetString(GetPlayerPrefsKeyForBook(bookID), jsonString);
            VersionedPlayerPrefs.Save();
        }

        private string ReadSaveStateJson(string bookID)
        {
            return VersionedPlayerPrefs.GetString(GetPlayerPrefsKeyForBook(bookID));
        }

        /// <summary>
        /// Clears first so the dictionary reflects only what is stored. When the key is missing the
        /// dictionary stays empty.
        /// </summary>
        private void LoadMetadata()
        {
            _bookSaveStateMetadata.Clear();
            if (!VersionedPlayerPrefs.HasKey(_bookMetadataPlayerPrefsKey))
            {
                return;
            }
            string jsonString = VersionedPlayerPrefs.GetString(_bookMetadataPlayerPrefsKey);
            var metadataJson = JObject.Parse(jsonString);
            PopulateMetadataDictionaryFromJson(metadataJson, _bookSaveStateMetadata);
        }

        /// <summary>
        /// Rebuilds and rewrites the whole metadata object from the dictionary on every call.
        /// Entries that the serializer turns into null are left out.
        /// </summary>
        private void SaveMetadata()
        {
            JObject metadataObject = new JObject();
            foreach (var kvp in _bookSaveStateMetadata)
            {
                var detailToken = _serializer.ToJson(kvp.Value);
                if (detailToken == null)
                {
                    continue;
                }
                metadataObject.Add(kvp.Key, detailToken);
            }

            VersionedPlayerPrefs.SetString(_bookMetadataPlayerPrefsKey, metadataObject.ToString());
            VersionedPlayerPrefs.Save();
        }

        /// <summary>
        /// Skips entries that deserialize to null and returns how many entries were added.
        /// </summary>
        private int PopulateMetadataDictionaryFromJson(JObject metadataJson,
                                                       Dictionary<string, BookSaveStateMetadata> dictionary)
        {
            int count = 0;
            foreach (var kvp in metadataJson)
            {
                var metadata = _bookSaveStateMetadataDeserializer.FromJson(kvp.Value);
                if (metadata != null)
                {
                    dictionary.Add(kvp.Key, metadata);
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// Keeps chapter summaries under the same keys as the detail. Purchases, completion counts
        /// and episode data are left out.
        /// </summary>
        private BookSaveStateMetadata GetMetadataFromDetailSaveState(BookSaveState detailSaveState)
        {
            var chapterDetails = new Dictionary<string, ChapterSaveStateMetadata>();
            foreach (var kvp in detailSaveState.ChapterSaveStates)
            {
                chapterDetails.Add(kvp.Key, GetMetadataFromDetailSaveState(kvp.Value));
            }

            return new BookSaveStateMetadata
            {
                SavedEntityID = detailSaveState.SavedEntityID,
                Timestamp = detailSaveState.Timestamp,
                CurrentChapterNumber = detailSaveState.CurrentChapterNumber,
                IsPinned = detailSaveState.IsPinned,
                ChapterSaveStates = chapterDetails
            };
        }

        private ChapterSaveStateMetadata GetMetadataFromDetailSaveState(ChapterSaveState detailSaveState)
        {
            return new ChapterSaveStateMetadata
            {
                SavedEntityID = detailSaveState.SavedEntityID,
                ChapterNumber = detailSaveState.ChapterNumber,
                CurrentState = detailSaveState.CurrentState
            };
        }

        private Timestamp ReadTimestampFromJsonResponse(JsonResponse jsonResponse)
        {
            return ReadTimestampFromResponseJson(jsonResponse.JsonString);
        }

        /// <summary>
        /// Reads the reply's timestamp field as epoch milliseconds.
        /// </summary>
        private Timestamp ReadTimestampFromResponseJson(string responseJsonString)
        {
            var response = JToken.Parse(responseJsonString);
            var timestampInMilliseconds = response.Value<long>("timestamp");
            return Timestamp.FromEpochMs(timestampInMilliseconds);
        }

        private void OnBookSaveStateUpdatedFromServer(string bookID)
        {
            // The delegate is copied before the null check, so the call uses the same handler list
            // that was checked.
            var handler = BookSaveStateUpdatedFromServer;
            if (handler != null)
            {
                handler(bookID);
            }
        }

        private readonly IRemoteSaveStateController _remoteSaveStateController;
        private readonly IJsonDeserializer<BookSaveState> _bookSaveStateDetailDeserializer;
        private readonly IJsonDeserializer<BookSaveStateMetadata> _bookSaveStateMetadataDeserializer;
        private readonly IJsonWriter _serializer;

        /// <summary>
        /// True from the moment a save, chapter or reset request is sent until its chain finishes.
        /// While it is true, new remote tasks are queued.
        /// </summary>
        private bool _isSendingRemoteUpdate;
        private Queue<Action> _pendingRemoteUpdateTasks;
        /// <summary>
        /// Server timestamps received during this run, by book ID. They override stored timestamps
        /// for outgoing requests and for comparing incoming server copies. They are not persisted.
        /// </summary>
        private Dictionary<string, Timestamp> _latestBookTimestamps;

        /// <summary>
        /// In-memory copy of the stored metadata object, by book ID. SaveMetadata writes it back in
        /// full.
        /// </summary>
        private Dictionary<string, BookSaveStateMetadata> _bookSaveStateMetadata;

        private const int _bookSaveStateVersion = 1;
        /// <summary>
        /// Per-book detail keys are this prefix, a slash and the book ID.
        /// </summary>
        private const string _bookPlayerPrefsKeyPrefix =
            "ZALVITIX.GraphicNovel.SaveState.BookSaveStateController.BookSaveState";
        private const string _bookMetadataPlayerPrefsKey =
            "ZALVITIX.GraphicNovel.SaveState.BookSaveStateController.BookSaveStateMetadata";
    }
}
