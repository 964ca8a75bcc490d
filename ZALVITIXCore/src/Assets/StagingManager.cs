/*
 * Forwards the whole IStaging contract to a replaceable inner staging held in CurrentStaging. Each
 * forwarded call first checks that an inner staging is set and throws if it is not. The manager
 * also re-raises the inner staging's show, refresh and loading events as its own, so subscribers
 * keep one stable source across swaps. The loading events are re-sent with the manager as sender.
 * Replacing the inner staging moves these subscriptions and raises StagingChanged when the
 * reference actually changes.
 */
namespace ZALVITIX.Core.Assets {

    using ZALVITIX.Core.Data;
    using RSG;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Overarching asset instantiation management class, that relies on a specific <see cref="IStaging"/> delegate implementation
    /// to do the actual work.
    /// </summary>
    public class StagingManager : IStaging {

        /// <summary>
        /// The inner staging that does the actual work. It is null until assigned, and every
        /// forwarding call needs it set.
        /// </summary>
        private IStaging _currentStaging;

        /// <summary>
        /// Setting the same instance again unsubscribes and then resubscribes, so handlers are
        /// never attached twice, and StagingChanged is not raised. Setting null detaches from the
        /// old staging and raises StagingChanged if one was set.
        /// </summary>
        public IStaging CurrentStaging {
            get { return _currentStaging; }
            set {
                //unsubscribe previous
                if (_currentStaging != null) {
                    // Detaching from the outgoing staging first stops its events from reaching
                    // this manager's subscribers after the swap.
                    _currentStaging.ShowAssetRequested -= this.OnShowAssetRequested;
                    _currentStaging.RefreshAssetRequested -= this.OnRefreshAssetRequested;
                    this.UnsubscribeFromLoadingEvents(_currentStaging);
                }

                // Keeps the old reference so the check below can tell whether the staging really
                // changed.
                var prev = _currentStaging;
                _currentStaging = value;

                //subscribe to new
                if (_currentStaging != null) {
                    _currentStaging.ShowAssetRequested += this.OnShowAssetRequested;
                    _currentStaging.RefreshAssetRequested += this.OnRefreshAssetRequested;
                    this.SubscribeToLoadingEvents(_currentStaging);
                }

                if (_currentStaging != prev) {
                    this.OnStagingChanged();
                }
            }
        }

        #region IStaging impl
        /// <summary>
        /// Raised from the inner staging's events by the private handlers below. Subscribers stay
        /// attached here across staging swaps.
        /// </summary>
        public event Action<IAssetInstance> ShowAssetRequested;
        public event Action<IAssetInstance> RefreshAssetRequested;
        //managed staging object can change with reloading episodes
        public event Action StagingChanged;

        //NO CLEANUP NECESSARY
        public void RegisterRequiredAssets(IEnumerable<string> assetIDs) {
            // Throws when no inner staging is set. The same check guards each forwarded member
            // below.
            this.CheckCurrentStaging();
            _currentStaging.RegisterRequiredAssets(assetIDs);
        }

        public IPromise InitializeAsync() {
            this.CheckCurrentStaging();
            return _currentStaging.InitializeAsync();
        }


        public IPromise InstantiateRegisteredAssetsAsync() {
            this.CheckCurrentStaging();
            return _currentStaging.InstantiateRegisteredAssetsAsync();
        }


        public IEnumerable<IAssetInstance> GetActiveInstances() {
            this.CheckCurrentStaging();
            return _currentStaging.GetActiveInstances();
        }

        public IPromise<IAssetInstance> GetInstanceAsync(string assetID) {
            this.CheckCurrentStaging();
            return _currentStaging.GetInstanceAsync(assetID);
        }

        public void Reset() {
            this.CheckCurrentStaging();
            _currentStaging.Reset();
        }

        public IEnumerable<ZALVITIX.Core.SaveState.ISaveStateItem> GetActiveAssetSaveStates() {
            this.CheckCurrentStaging();
            return _currentStaging.GetActiveAssetSaveStates();
        }

        public void RestoreActiveAssetsFromSaveStates(IEnumerable<ZALVITIX.Core.SaveState.ISaveStateItem> assetSaveStates) {
            this.CheckCurrentStaging();
            _currentStaging.RestoreActiveAssetsFromSaveStates(assetSaveStates);
        }

        public void Destroy() {
            this.CheckCurrentStaging();
            _currentStaging.Destroy();
        }
        public IPromise<IAssetInstance> RefreshAssetInputsAsync(IAssetInstance assetInstance) {
            this.CheckCurrentStaging();
            return _currentStaging.RefreshAssetInputsAsync(assetInstance);
        }

        #endregion

        #region IInitializable impl

        //required = always initialize StagingManager no matter whether staging is needed or not
        //(to init current staging to null and be ready for set of first episode)
        public bool IsAlwaysRequired => true;

        #endregion //IInitializable impl

        #region IProgressItem impl
        /// <summary>
        /// Without an inner staging, progress reports a weight of 1 and progress of 0 instead of
        /// throwing.
        /// </summary>
        public float LoadingWeight => _currentStaging != null ? _currentStaging.LoadingWeight : 1f;
        public float CurrentLoadingProgress => _currentStaging != null ? _currentStaging.CurrentLoadingProgress : 0f;
        /// <summary>
        /// Raised from the inner staging's loading events with this manager as sender, which hides
        /// which staging is current.
        /// </summary>
        public event Action<IProgressItemLoader, LoadingStartedEventArgs> LoadingStarted;
        public event Action<IProgressItemLoader, ItemLoadingEventArgs> ItemLoading;
        public event Action<IProgressItemLoader, ItemLoadedEventArgs> ItemLoaded;
        public event Action<IProgressItemLoader, LoadingFinishedEventArgs> LoadingFinished;
        #endregion

        /// <summary>
        /// Throws a plain Exception whose message includes this manager's runtime type.
        /// </summary>
        private void CheckCurrentStaging() {
            if (_currentStaging == null) {
                throw new Exception($"Current staging is not set in {this.GetType()}");
            }
        }

        private void OnShowAssetRequested(IAssetInstance assetInstance) {
            this.ShowAssetRequested?.Invoke(assetInstance);
        }

        private void OnRefreshAssetRequested(IAssetInstance assetInstance) {
            this.RefreshAssetRequested?.Invoke(assetInstance);
        }

        private void OnStagingChanged() {
            this.StagingChanged?.Invoke();
        }

        /// <summary>
        /// Called only from the CurrentStaging setter, paired with UnsubscribeFromLoadingEvents on
        /// the outgoing staging.
        /// </summary>
        private void SubscribeToLoadingEvents(IProgressItemLoader loader) {
            loader.LoadingStarted += this.OnLoadingStarted;
            loader.ItemLoading += this.OnItemLoading;
            loader.ItemLoaded += this.OnItemLoaded;
            loader.LoadingFinished += this.OnLoadingFinished;
        }

        private void UnsubscribeFromLoadingEvents(IProgressItemLoader loader) {
            loader.LoadingStarted -= this.OnLoadingStarted;
            loader.ItemLoading -= this.OnItemLoading;
            loader.ItemLoaded -= this.OnItemLoaded;
            loader.LoadingFinished -= this.OnLoadingFinished;
        }

        private void OnLoadingStarted(IProgressItemLoader loader, LoadingStartedEventArgs args) {
            // Passes the event arguments through unchanged but replaces the inner loader with this
            // manager as sender.
            this.LoadingStarted?.Invoke(this, args);
        }

        private void OnItemLoading(IProgressItemLoader loader, ItemLoadingEventArgs args) {
            this.ItemLoading?.Invoke(this, args);
        }

        private void OnItemLoaded(IProgressItemLoader loader, ItemLoadedEventArgs args) {
            this.ItemLoaded?.Invoke(this, args);
        }

        private void OnLoadingFinished(IProgressItemLoader loader, LoadingFinishedEventArgs args) {
            this.LoadingFinished?.Invoke(this, args);
        }
    }
}
