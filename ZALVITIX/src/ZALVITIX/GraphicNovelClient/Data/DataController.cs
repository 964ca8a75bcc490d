/*
 * Fronts the player's local currency store. It exposes key and diamond balances, store prices and
 * key-generation timing, and it routes chapter purchases, restarts, premium choices and bonuses
 * through an online store event controller that works on the shared wallet. The constructor
 * creates one StoreProperties instance and passes it to the wallet, the local store and the key
 * generator, so a property sync from the backend changes prices, caps and generation timing
 * together. Wallet changes are re-raised as this class's events, while UpdatedProperties and
 * KeysGenerated pass subscriptions straight to the inner objects. Properties and the wallet are
 * synced once the remote API is both available and authenticated.
 */
using System;
using System.Text;
using ZALVITIX.Core.Data;
using ZALVITIX.GraphicNovelClient.Data.CurrencyGeneration;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.Data.CurrencyGeneration;
using ZALVITIX.Mobile.Data.PersistRecords;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.Data
{
    public class DataController : IPremiumTierChecker
    {
        private const string _storePropertiesCode = "StoreProperties";

        private readonly LocalStore _localStore;
        private readonly ICurrencyGenerationController _keyGenerator;
        private readonly OnlineStoreEventController _storeEventController;
        private readonly IRemoteApiProvider _remoteApiProvider;
        private readonly IRemoteApiRequestFactory _requestFactory = new AdminBackendRequestFactory();
        private readonly IRemoteApiRequestSender _requestSender;

        public DataController(IRemoteApiProvider remoteApiProvider, IRemoteApiRequestSender requestSender, Action<int> startedGeneratingKeysWithSecondsRemaining)
        {
            _remoteApiProvider = remoteApiProvider;
            _requestSender = requestSender;
            var properties = new StoreProperties();
            _localStore = new LocalStore(new Wallet(properties), properties);
            _storeEventController = new OnlineStoreEventController(_localStore, new LocalStoreEventController(_localStore), _requestFactory, _requestSender, _remoteApiProvider);
            _keyGenerator = new KeyGenerator(_localStore.Wallet, _localStore.Properties, new LocalOnlyRemoteServerConnector(false), _storeEventController, startedGeneratingKeysWithSecondsRemaining, "ZALVITIX.GraphicNovelClient.Data.CurrencyGeneration.KeyGenerationConstants.LivePlayerPrefsKeys.KeyGenerationStartTime", true);
            // Subscribed only after all inner objects exist. The private handlers forward each
            // balance change to KeysUpdated or DiamondsUpdated and do nothing when no one is
            // listening.
            _localStore.Wallet.KeysUpdated += WalletKeysUpdated;
            _localStore.Wallet.DiamondsUpdated += WalletDiamondsUpdated;
        }

        public int Keys
        {
            // The balances read the live wallet, so they reflect changes made by the store
            // controller without waiting for events.
            get { return _localStore.Wallet.Keys; }
        }

        public int Diamonds
        {
            get { return _localStore.Wallet.Diamonds; }
        }

        public double SecondsUntilKeyGeneration
        {
            get { return _keyGenerator.SecondsRemainingUntilCurrencyIsGenerated; }
        }

        public bool IsGeneratingKeys
        {
            get { return _keyGenerator.IsGeneratingCurrency; }
        }

        public void RefreshKeyGenerationTimer()
        {
            _keyGenerator.RefreshTimer();
        }

        public double KeyGenerationTimeInterval
        {
            get { return _localStore.Properties.LengthOfTimeInSecondsToGeneratedCurrency; }
        }

        public int KeySoftCap
        {
            get { return _localStore.Properties.CurrencyGenerationSoftCap; }
        }

        public event Action<int> KeysUpdated;
        public event Action<int> DiamondsUpdated;
        public event Action<TopUpCurrencyRequest> TopUpKeysRequested;
        public event Action<TopUpCurrencyRequest> TopUpDiamondsRequested;
        public event Action<Offer, string, bool> PurchaseSucceeded;
        public event Action<Offer> PurchaseFailed;
        public event Action<ICurrencyGenerationProperties> UpdatedProperties
        {
            // Subscriptions go directly to the store properties object, so the handlers are held
            // there and this class never raises UpdatedProperties itself.
            add { _localStore.Properties.UpdatedProperties += value; }
            remove { _localStore.Properties.UpdatedProperties -= value; }
        }

        public event Action<int> KeysGenerated
        {
            add { _storeEventController.KeysGenerated += value; }
            remove { _storeEventController.KeysGenerated -= value; }
        }

        public void OnRemoteApiAvailabilityChanged(bool isAvailable)
        {
            // Syncs only when the API is up and already authenticated. If authentication comes
            // later, OnRemoteApiAuthenticated performs the same sync.
            if (isAvailable && _remoteApiProvider.IsAuthenticated)
            {
                SyncProperties();
                RefreshWallet();
            }
        }

        public void OnRemoteApiAuthenticated()
        {
            SyncProperties();
            RefreshWallet();
        }

        public void SyncProperties()
        {
            var req = _requestFactory.CreateRefreshStorePropertiesRequest();
            // The callback runs when the response arrives. On errors the existing properties stay
            // in place and only a log entry is written.
            _requestSender.Send(req, response =>
            {
                if (response.HasErrors)
                {
                    Debug.LogErrorFormat("Error syncing store properties: {0}", response.ErrorsJsonString);
                }
                else
                {
                    _localStore.Properties.UpdateAllProperties(response.JsonString);
                }
            });
        }

        public PremiumTier GetPremiumTier(string id)
        {
            return _localStore.Properties.GetPremiumTier(id);
        }

        public bool IsTierAvailable(PremiumTier tier)
        {
            return _localStore.Wallet.IsTierAvailable(tier);
        }

        public int GetStartChapterCost()
        {
            return _localStore.Properties.BookStoreMutations.StartChapterCost.Amount;
        }

        public int GetRestartChapterCost()
        {
            return _localStore.Properties.BookStoreMutations.RestartChapterCost.Amount;
        }

        public int GetRestartBookCost()
        {
            return _localStore.Properties.BookStoreMutations.RestartBookCost.Amount;
        }

        public int GetFinishChapterFirstTimeBonus()
        {
            return _localStore.Properties.BookStoreMutations.FinishChapterFirstTimeBonus.Amount;
        }

        public void OnOptionSelected(Chapter chapter, ZALVITIX.Core.Options.IOption option)
        {
            // Only a premium option not yet bought in this book is charged. The success result and
            // the mutation from the store controller are discarded, and nothing is reported to the
            // caller.
            var purchased = chapter.Book.IsPremiumOptionAlreadyPurchased(option.ID);
            if (option.IsPremium && !purchased)
            {
                MutationObject mutation;
                _storeEventController.TrySelectChoiceOption(chapter, option, _localStore.Wallet, out mutation);
            }
        }

        public void RequestBookSynchronization(Book book)
        {
        }

        public void TryStartChapter(Chapter chapter, Action onSuccess, Action onFail = null)
        {
            // Chapters numbered 1 or lower are free: onSuccess runs at once, with no purchase and
            // no wallet change.
            if (chapter.Number <= 1)
            {
                onSuccess();
            }
            else
            {
                MutationObject mutation;
                if (_storeEventController.TryPurchaseChapter(chapter, _localStore.Wallet, out mutation))
                {
                    // The chapter is marked as purchased only after the store controller has
                    // accepted the charge.
                    chapter.Purchase();
                    onSuccess();
                }
                else
                {
                    // When there are not enough keys, listeners are asked for a top-up whose
                    // success callback retries this whole method, so a top-up that still leaves
                    // too few keys raises another request. With no TopUpKeysRequested subscriber,
                    // neither onSuccess nor onFail is ever called.
                    OnTopUpKeysRequested(new TopUpCurrencyRequest
                    {
                        Currency = "VCKEY",
                        OnSuccess = () => TryStartChapter(chapter, onSuccess, onFail),
                        OnFail = onFail,
                    });
                }
            }
        }

        public void TryRestartChapter(Chapter chapter, Action onSuccess, Action onFail = null)
        {
            // Uses the same free-chapter rule and top-up retry as TryStartChapter, but a
            // successful restart does not call Purchase on the chapter.
            if (chapter.Number <= 1)
            {
                onSuccess();
            }
            else
            {
                MutationObject mutation;
                if (_storeEventController.TryRestartChapter(chapter, _localStore.Wallet, out mutation))
                {
                    onSuccess();
                }
                else
                {
                    OnTopUpKeysRequested(new TopUpCurrencyRequest
                    {
                        Currency = "VCKEY",
                        OnSuccess = () => TryRestartChapter(chapter, onSuccess, onFail),
                        OnFail = onFail,
                    });
                }
            }
        }

        public void ApplyFinishChapterFirstTimeBonus(Chapter chapter)
        {
            MutationObject mutation;
            // Delegates entirely to the store controller, which decides whether and how much is
            // credited. The mutation it outputs is not used.
            _storeEventController.ApplyFinishChapterFirstTimeBonus(chapter, _localStore.Wallet, out mutation);
        }

        public override string ToString()
        {
            // Builds a multi-line dump of both balances followed by the properties' own ToString
            // output.
            var builder = new StringBuilder();
            builder.AppendLine("Wallet:");
            builder.AppendLine("- Diamonds = " + _localStore.Wallet.Diamonds);
            builder.AppendLine("- Keys = " + _localStore.Wallet.Keys);
            builder.AppendLine("Properties:");
            builder.AppendLine(_localStore.Properties.ToString());
            return builder.ToString();
        }

        public void RefreshWallet()
        {
            // Pending offline mutations are sent first. A plain wallet refresh is requested only
            // when that call reports false, so a successful send does not also trigger a refresh
            // here.
            var success = _storeEventController.SendOfflineMutations();
            if (!success)
            {
                _storeEventController.RefreshWallet();
            }
        }

        private void WalletKeysUpdated(int keys)
        {
            if (KeysUpdated != null) KeysUpdated(keys);
        }

        private void WalletDiamondsUpdated(int diamonds)
        {
            if (DiamondsUpdated != null) DiamondsUpdated(diamonds);
        }

        private void OnTopUpDiamondsRequested(TopUpCurrencyRequest request)
        {
            if (TopUpDiamondsRequested != null) TopUpDiamondsRequested(request);
        }

        private void OnTopUpKeysRequested(TopUpCurrencyRequest request)
        {
            if (TopUpKeysRequested != null) TopUpKeysRequested(request);
        }

        private void OnPurchaseSucceeded(Offer offer, string receipt, bool isSandbox, System.Collections.Generic.IEnumerable<MutationObject> mutations)
        {
            _storeEventController.ApplyPurchasedCurrencies(mutations, _localStore.Wallet);
            if (PurchaseSucceeded != null) PurchaseSucceeded(offer, receipt, isSandbox);
        }

        private void OnPurchaseFailed(Offer offer, string reason)
        {
            if (PurchaseFailed != null) PurchaseFailed(offer);
        }
    }
}
