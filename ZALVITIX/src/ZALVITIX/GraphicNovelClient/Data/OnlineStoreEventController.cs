/*
 * Wraps a local store event controller so that store actions are applied to local state first and
 * then reported to the server, or queued when the server cannot be reached. Queued mutations live
 * in a list that is written to PlayerPrefs after each change, together with the last server
 * timestamp, and both are reloaded in the constructor. SendOfflineMutations sends the whole queue
 * in one request along with that timestamp. Its reply handler removes the sent items, saves what
 * remains and applies the wallet mutations the server returns. Every server reply path reads
 * mutation arrays from the JSON into the local wallet, and most also take a new timestamp from the
 * reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Networking;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.Data
{
    public class OnlineStoreEventController : IStoreEventController
    {
        /// <summary>
        /// PlayerPrefs keys for the saved queue JSON and for the last server timestamp, which is
        /// stored as a decimal string of epoch milliseconds; data saved under an old key is not
        /// found if either changes.
        /// </summary>
        private const string _playerPrefsKey = "ZALVITIX.GraphicNovelClient.Data.OnlineStoreEventController.OfflineMutationQueue";
        private const string _timestampKey = "ZALVITIX.GraphicNovelClient.Data.OnlineStoreEventController.Timestamp";

        /// <summary>
        /// Performs the actual local state change; each Try and Apply method here calls it first
        /// and only reports the mutation it produced.
        /// </summary>
        private readonly IStoreEventController _localEventController;
        private readonly LocalStore _localStore;
        private readonly IRemoteApiRequestFactory _requestFactory;
        private readonly IRemoteApiRequestSender _requestSender;
        private readonly IRemoteApiProvider _remoteApiProvider;
        /// <summary>
        /// Mutations applied locally but not yet handled by the server, in the order they were
        /// queued; the saved copy in PlayerPrefs is rewritten whenever this list changes.
        /// </summary>
        private List<MutationObject> _offlineMutations;

        /// <summary>
        /// Last timestamp taken from a server reply and sent with the offline queue; it starts at
        /// epoch 0 when none was stored.
        /// </summary>
        private Timestamp _timestamp;

        /// <summary>
        /// Raised with a mutation's Amount, either right away when generated keys are queued
        /// offline or by HandleMutationResponse after a successful server reply.
        /// </summary>
        public event Action<int> KeysGenerated;

        public OnlineStoreEventController(LocalStore store,
            IStoreEventController localEventController,
            IRemoteApiRequestFactory requestFactory,
            IRemoteApiRequestSender requestSender,
            IRemoteApiProvider remoteApiProvider)
        {
            _localStore = store;
            _localEventController = localEventController;
            _requestFactory = requestFactory;
            _requestSender = requestSender;
            _remoteApiProvider = remoteApiProvider;

            _offlineMutations = new List<MutationObject>();
            // Restores the timestamp and any queue saved by an earlier session before the first
            // action can append to the list.
            LoadSavedQueue();
        }

        private bool HasSavedOfflineQueue
        {
            get { return PlayerPrefs.HasKey(_playerPrefsKey); }
        }

        private bool HasTimestamp
        {
            get { return PlayerPrefs.HasKey(_timestampKey); }
        }

        private bool HasInternet
        {
            get { return InternetStatus.IsAvailable; }
        }

        /// <summary>
        /// All three must hold; otherwise actions go straight to the offline queue and no request
        /// is attempted.
        /// </summary>
        private bool CanSendToServer
        {
            get
            {
                return HasInternet
                    && this._remoteApiProvider.IsAuthenticated
                    && this._remoteApiProvider.IsAvailable;
            }
        }

        public bool TrySelectChoiceOption(Chapter chapter, IOption option, IMutatable mutatable, out MutationObject appliedMutation)
        {
            // The local update runs first and decides the return value, so the result never waits
            // on the network; the request only reports a change that has already been made.
            var goodUpdateApplied = this._localEventController.TrySelectChoiceOption(chapter, option, mutatable, out appliedMutation);
            if (goodUpdateApplied)
            {
                // C# lambdas cannot capture out parameters, so the mutation is copied into a local
                // for the response callback.
                var mutation = appliedMutation;

                if (CanSendToServer)
                {
                    // The request carries ids rather than the mutation; the server's own mutations
                    // come back in the reply and are applied to the wallet.
                    var req = this._requestFactory.CreateSelectOptionRequest(option.ID, option.PremiumTier.ID, chapter.ID, chapter.Book.ID);
                    this._requestSender.Send(req, response =>
                    {
                        this.HandleMutationResponse(response, mutation);
                    });
                }
                else
                {
                    // Offline, the mutation is queued and saved at once, and it goes out later
                    // through SendOfflineMutations.
                    AddMutationToQueue(mutation);
                }
            }

            return goodUpdateApplied;
        }

        public bool TryPurchaseChapter(Chapter chapter, IMutatable mutatable, out MutationObject appliedMutation)
        {
            var goodUpdateApplied = this._localEventController.TryPurchaseChapter(chapter, mutatable, out appliedMutation);
            if (goodUpdateApplied)
            {
                var mutation = appliedMutation;

                if (CanSendToServer)
                {
                    var req = this._requestFactory.CreateStartChapterRequest(chapter.ID, chapter.Book.ID);
                    this._requestSender.Send(req, response =>
                    {
                        this.HandleMutationResponse(response, mutation);
                    });
                }
                else
                {
                    AddMutationToQueue(mutation);
                }
            }

            return goodUpdateApplied;
        }

        public bool TryRestartChapter(Chapter chapter, IMutatable mutatable, out MutationObject appliedMutation)
        {
            var goodUpdateApplied = this._localEventController.TryRestartChapter(chapter, mutatable, out appliedMutation);
            // Copied before the success check, unlike the other methods; the copy is only used
            // when the update applied.
            var mutation = appliedMutation;

            if (goodUpdateApplied)
            {
                if (CanSendToServer)
                {
                    var req = this._requestFactory.CreateRestartChapterRequest(chapter.ID, chapter.Book.ID);
                    this._requestSender.Send(req, response =>
                    {
                        this.HandleMutationResponse(response, mutation);
                    });
                }
                else
                {
                    AddMutationToQueue(mutation);
                }
            }

            return goodUpdateApplied;
        }

        public void ApplyFinishChapterFirstTimeBonus(Chapter chapter, IMutatable mutatable, out MutationObject appliedMutation)
        {
            // There is no success flag here, so the mutation is always either reported or queued;
            // a null mutation is logged and dropped by AddMutationToQueue.
            this._localEventController.ApplyFinishChapterFirstTimeBonus(chapter, mutatable, out appliedMutation);

            var mutation = appliedMutation;

            if (CanSendToServer)
            {
                var req = this._requestFactory.CreateFinishChapterRequest(chapter.ID, chapter.Book.ID);
                this._requestSender.Send(req, response =>
                {
                    this.HandleMutationResponse(response, mutation);
                });
            }
            else
            {
                AddMutationToQueue(mutation);
            }
        }

        public void ApplyPurchasedCurrencies(IEnumerable<MutationObject> mutations, IMutatable mutatable)
        {
           this._localEventController.ApplyPurchasedCurrencies(mutations, mutatable);
        }

        public void TryGenerateKeys(uint amount, bool isSoftCapped, out MutationObject appliedMutation)
        {
            this._localEventController.TryGenerateKeys(amount, isSoftCapped, out appliedMutation);

            var mutation = appliedMutation;
            // A zero amount means no keys were produced, so nothing is sent, queued or announced.
            if (mutation.Amount > 0)
            {
                if (CanSendToServer)
                {
                    var req = this._requestFactory.CreateGenerateKeysRequest(mutation.Amount);
                    this._requestSender.Send(req, response =>
                    {
                        this.HandleMutationResponse(response, mutation);
                    });
                }
                else
                {
                    AddMutationToQueue(mutation);

                    // Offline, listeners hear about the keys right away; online they are notified
                    // only after the server reply has been applied to the wallet.
                    if (this.KeysGenerated != null)
                    {
                        this.KeysGenerated(mutation.Amount);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when a request was sent. The in-memory list is used first; the saved copy
        /// is used only when the list is empty but PlayerPrefs still holds a queue.
        /// </summary>
        public bool SendOfflineMutations()
        {
            if (_offlineMutations.Count > 0)
            {
                var req = this._requestFactory.CreateSendMutationQueueRequest(JsonUtility.ToJson(new JsonQueueData(_offlineMutations)), this._timestamp);
                // Snapshot of what this request carries. Mutations queued while the request is in
                // flight are not in it, so the reply handler removes only the sent ones and keeps
                // the newer ones queued.
                var sent = new List<MutationObject>(_offlineMutations);
                this._requestSender.Send(req, response => HandleOfflineMutationQueue(response, sent));
                return true;
            }
            else if (HasSavedOfflineQueue)
            {
                // Reloading also refreshes _timestamp from PlayerPrefs. An empty saved queue is
                // already deleted inside LoadSavedQueue, so the delete below finds nothing left to
                // remove.
                LoadSavedQueue();
                if (_offlineMutations.Count > 0)
                {
                    // Sends the stored JSON text unchanged instead of serializing again the list
                    // that was just loaded from it.
                    var req = _requestFactory.CreateSendMutationQueueRequest(PlayerPrefs.GetString(_playerPrefsKey), this._timestamp);
                    var sent = new List<MutationObject>(_offlineMutations);
                    this._requestSender.Send(req, response => HandleOfflineMutationQueue(response, sent));
                    return true;
                }
                else
                {
                    Debug.LogWarningFormat("{0}: Saved Mutation Queue did not contain any mutations", this.GetType().Name);
                    DeleteSavedQueue();
                    return false;
                }
            }

            return false;
        }

        public void RefreshWallet()
        {
            var req = this._requestFactory.CreateRefreshWalletRequest();
            this._requestSender.Send(req, response =>
            {
                if (response.HasErrors)
                {
                    this.DisplayError(response);
                }
                else
                {
                    var key = "mutations";
                    var success = TryApplyMutationsFromResponse(response, key);
                    if (!success)
                    {
                        Debug.LogWarningFormat("{0}: Refresh Wallet: Could not process mutations from key of \"{1}\"",
                            this.GetType().Name, key);
                    }
                }

                // Runs for both error and success replies, so the stored timestamp follows the
                // server even when the wallet refresh fails.
                this.GetTimestampFromResponse(response);
            });
        }

        void HandleOfflineMutationQueue(IRemoteApiResponse response, List<MutationObject> sentMutations)
        {
            // Only connection failures keep the queue; any server answer, even an error, clears the
            // sent mutations below, so rejected mutations are not retried.
            if (response.IsNoInternetResponse || response.IsConnectionErrorResponse)
            {
                Debug.LogWarningFormat("{0}: Could not connect. Keeping mutation in queue", this.GetType().Name);
                return;
            }
            else if (response.HasErrors)
            {
                this.DisplayError(response);
            }
            else
            {
                Debug.LogFormat("{0}: Offline mutation queue successfully handled", this.GetType().Name);
            }

            this.GetTimestampFromResponse(response);
            // Example: three mutations are sent and a fourth is queued meanwhile; after the reply
            // only the fourth remains and is saved again, while an empty list removes the
            // PlayerPrefs key instead.
            _offlineMutations.RemoveAll(sentMutations.Contains);
            if (_offlineMutations.Count > 0) SaveOfflineQueue(); else DeleteSavedQueue();

            var key = "walletMutations";
            // TryApplyMutationsFromResponse returns false for any error reply, so a server error
            // here always ends in a full RefreshWallet.
            var success = TryApplyMutationsFromResponse(response, key);
            if (!success)
            {
                Debug.LogWarningFormat("{0}: Mutation Response: Could not process mutations from key of \"{1}\", trying to refresh wallet",
                    this.GetType().Name, key);
                RefreshWallet();
            }
        }

        private void GetTimestampFromResponse(IRemoteApiResponse response)
        {
            Timestamp timestamp;
            // This groups as (HasErrors and the error JSON has a timestamp) or the body has one.
            // Error replies try the error JSON first and fall back to the body; other replies read
            // only the body.
            if (response.HasErrors && TryReadTimestampFromJson(response.ErrorsJsonString, out timestamp)
                || TryReadTimestampFromJson(response.JsonString, out timestamp))
            {
                this._timestamp = timestamp;
                SaveTimestamp();
            }
            else
            {
                Debug.LogWarningFormat("{0}: OfflineQueue: timestamp was null", this.GetType().Name);
            }
        }

        private bool TryReadTimestampFromJson(string jsonString, out Timestamp timestamp)
        {
            timestamp = null;
            // Null, empty or blank text counts as having no timestamp and is not parsed.
            if (string.IsNullOrWhiteSpace(jsonString))
            {
				return false;
			}
			var success = false;
			var json = JToken.Parse(jsonString);
			// The top-level timestamp field is read as nullable epoch milliseconds, so a missing
			// field gives false rather than a value of 0.
			var readTimestamp = json.Value<long?>("timestamp");
			if (readTimestamp != null)
			{
				timestamp = Timestamp.FromEpochMs(readTimestamp.Value);
			    success = true;
			}

		    return success;
        }

        private void HandleMutationResponse(IRemoteApiResponse response, MutationObject appliedMutation)
        {
            // Connection failures and server errors both put the mutation back in the queue for a
            // later bulk send. HandleOfflineMutationQueue differs here: it drops mutations that
            // the server answered with an error.
            if (response.IsNoInternetResponse || response.IsConnectionErrorResponse)
            {
                Debug.LogWarningFormat("{0}: Could not connect. Adding mutation to queue", this.GetType().Name);
                AddMutationToQueue(appliedMutation);
            } else if (response.HasErrors)
            {
                this.DisplayError(response);
                AddMutationToQueue(appliedMutation);
            }
            else
            {
                var key = "mutations";
                var success = TryApplyMutationsFromResponse(response, key);
                if (!success)
                {
                    Debug.LogWarningFormat("{0}: Mutation Response: Could not process mutations from key of \"{1}\"",
                        this.GetType().Name, key);
                }
                else if (this.KeysGenerated != null)
                {
                    // Fires after any successful reply, whichever action produced the mutation,
                    // and passes that mutation's Amount.
                    this.KeysGenerated(appliedMutation.Amount);
                }
            }
        }

        private bool TryApplyMutationsFromResponse(IRemoteApiResponse response, string key)
        {
            // Error replies are never applied, and callers treat false as nothing having been
            // applied.
            if (response.HasErrors)
            {
                return false;
            }

            var success = false;
            var json = JToken.Parse(response.JsonString);
            if (json != null)
            {
                // The key depends on the request: single actions and RefreshWallet use
                // "mutations", while the bulk queue reply uses "walletMutations".
                var mutationsArray = json.Value<JArray>(key);
                // Each array element is turned back into text and parsed with JsonUtility. Select
                // is deferred, so this parsing happens as ForEach walks the sequence.
                var mutations = mutationsArray.Select(j => JsonUtility.FromJson<MutationObject>(j.ToString()));
                // A LINQ Select result is never null, so once this point is reached success is set
                // even for an empty array.
                if (mutations != null)
                {
                    // Mutations are applied to the wallet one at a time, in array order.
                    mutations.ForEach(_localStore.Wallet.ApplyMutation);
                    success = true;
                }
            }

            return success;
        }

        private void AddMutationToQueue(MutationObject mutation)
        {
            // Null mutations are logged instead of queued, so this path never adds a null entry.
            if (mutation != null)
            {
                _offlineMutations.Add(mutation);
                // Saving after every add keeps the PlayerPrefs copy matching the in-memory list.
                SaveOfflineQueue();
            }
            else
            {
                Debug.LogErrorFormat("{0}: Offline Queue: Could not add mutation to queue as it was null", this.GetType().Name);
            }
        }

        private void DisplayError(IRemoteApiResponse response)
        {
            if (response.HasErrors)
            {
                Debug.LogWarningFormat("{0}: GS Response errors: {1}", this.GetType().Name, response.ErrorsJsonString);
            }
        }

        private void SaveOfflineQueue()
        {
            // JsonUtility serializes an object with public fields, not a bare List, so the list is
            // wrapped; the wrapper holds the live list, not a copy.
            var saveObject = new JsonQueueData(_offlineMutations);
            PlayerPrefs.SetString(_playerPrefsKey, JsonUtility.ToJson(saveObject));
            // Writes PlayerPrefs to storage now rather than leaving the write until the
            // application quits.
            PlayerPrefs.Save();
        }

        private void SaveTimestamp()
        {
            // A null-conditional call with a lifted comparison: a null timestamp, or one at or
            // before the epoch, compares false and is not stored, so the epoch-0 default is never
            // saved.
            if (_timestamp?.ToEpochMs() > 0)
            {
                PlayerPrefs.SetString(_timestampKey, this._timestamp.ToEpochMs().ToString());
                PlayerPrefs.Save();
            }
        }

        private void LoadSavedQueue()
        {
            if (HasTimestamp)
            {
                // SaveTimestamp stores the value as a decimal string of epoch milliseconds, which
                // is why it is read back with long.Parse.
                var readTimestamp = long.Parse(PlayerPrefs.GetString(_timestampKey));
                _timestamp = Timestamp.FromEpochMs(readTimestamp);
            }
            else
            {
                // With nothing saved, the timestamp starts at epoch 0, and SaveTimestamp will not
                // write that value back.
                _timestamp = Timestamp.FromEpochMs(0);
            }

            if (HasSavedOfflineQueue)
            {
                var jsonString = PlayerPrefs.GetString(_playerPrefsKey);
                var saveObject = JsonUtility.FromJson<JsonQueueData>(jsonString);
                // Clearing before AddRange makes a reload replace the list rather than append to
                // it, so calling this again does not duplicate mutations.
                _offlineMutations.Clear();
                _offlineMutations.AddRange(saveObject.OfflineQueue);

                if (_offlineMutations.Count == 0)
                {
                    // An empty saved queue is deleted so that HasSavedOfflineQueue stops reporting
                    // it.
                    DeleteSavedQueue();
                }
            }
        }

        private void DeleteSavedQueue()
        {
            if (HasSavedOfflineQueue)
            {
                PlayerPrefs.DeleteKey(_playerPrefsKey);
            }
        }

        /// <summary>
        /// Serializable wrapper whose public OfflineQueue field gives the JSON shape that is both
        /// saved to PlayerPrefs and sent as the queue request body.
        /// </summary>
        [Serializable]
        public class JsonQueueData
        {
            public List<MutationObject> OfflineQueue;

            public JsonQueueData(List<MutationObject> queue)
            {
                // Keeps the caller's list reference; callers serialize it at once, so later
                // changes to the list do not alter JSON already produced.
                this.OfflineQueue = queue;
            }
        }
    }
}
