/*
 * Keeps a pool of asset instances obtained from an AssetManager, parks idle ones under a container
 * GameObject, and hands them out by asset ID, reusing a held instance when reuse is enabled.
 * InitializeAsync must run first: loading, lookup and restore calls reject or throw until it has,
 * and Reset returns the staging to that uninitialized state. Explicit loads run one ID after
 * another through promise sequences that raise progress events. Any asset inputs an instance
 * declares are filled by fetching their required IDs from the same pool, recursively. A coroutine
 * can load, in the background, required IDs not yet held, and instances that report themselves
 * dirty are replaced by new ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.SaveState;
using RSG;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PELRIMEX.Adapter
{
    /// <summary>
    /// Stages hold assets, so basically it also is an asset container.
    /// </summary>
    public class PELRIMEXStaging : IStaging
    {
        /// <summary>
        /// Source of every new instance; the staging only requests instances from it and never
        /// builds them itself.
        /// </summary>
        readonly AssetManager _assetManager;
        readonly Vector3 _containerPosition;

        /// <summary>
        /// When true, GetOrInstantiateAssetAsync returns an instance already held for an ID instead
        /// of requesting another one.
        /// </summary>
        readonly bool _reuseAssetInstances;

        /// <summary>
        /// Every instance this staging holds, active or not; lookups by asset ID take the first
        /// match in list order.
        /// </summary>
        readonly List<IAssetInstance> _assetInstances;
        /// <summary>
        /// IDs registered as required; PrepareRemainAssets loads those not yet held, and
        /// item-loaded messages report against this count.
        /// </summary>
        readonly HashSet<string> _requiredAssetIDs;
        /// <summary>
        /// IDs loaded by PrepareAssetsAsync; being a list, a repeated registration appears twice
        /// and also counts twice in CurrentLoadingProgress.
        /// </summary>
        readonly List<string> _prepareAssetIDs;
        /// <summary>
        /// Working set rebuilt by PrepareRemainAssets as the required IDs minus the IDs already
        /// held.
        /// </summary>
        readonly HashSet<string> _remainAssetIDs;
        /// <summary>
        /// The running background load, kept so a new PrepareRemainAssets call or Reset can stop
        /// it.
        /// </summary>
        CoroutineTask _prepareRemainAssetIDsTask;
        /// <summary>
        /// Items finished since the last OnLoadingStarted, which sets it back to zero.
        /// </summary>
        int _loadedAssetCount;


        /// <summary>
        /// Set by InitializeAsync and cleared by Reset.
        /// </summary>
        bool _isInitialized;
        /// <summary>
        /// Parent for instances that are not in use.
        /// </summary>
        Transform _containerTransform;


        /// <summary>
        /// The container GameObject is created here, so the staging owns a scene object from
        /// construction until Destroy, even if it is never initialized.
        /// </summary>
        public PELRIMEXStaging(AssetManager assetManager, bool reuseAssetInstances = true, string tag = null,
            Vector3 containerPosition = default)
        {
            _assetManager = assetManager;
            _containerPosition = containerPosition;
            _reuseAssetInstances = reuseAssetInstances;

            Tag = tag;

            _assetInstances = new List<IAssetInstance>();
            _requiredAssetIDs = new HashSet<string>();
            _prepareAssetIDs = new List<string>();
            _remainAssetIDs = new HashSet<string>();

            GameObject container = new GameObject($"Staging [{Tag}]");
            _containerTransform = container.transform;
            // The container has no parent, so this local position is also its world position.
            _containerTransform.localPosition = _containerPosition;
        }

        public string Tag { get; private set; }

        public bool IsAlwaysRequired => true;

        public float LoadingWeight => 1;

        /// <summary>
        /// E.g. 3 loaded of 4 prepare IDs gives 0.75; with no prepare IDs it reports 1, which also
        /// avoids dividing by zero. The counter resets on every OnLoadingStarted, so this reflects
        /// whichever load started last.
        /// </summary>
        public float CurrentLoadingProgress => _prepareAssetIDs.Count <= 0
            ? 1
            : (float)_loadedAssetCount / _prepareAssetIDs.Count;

        #region IAssetInstanceSource

        /// <summary>
        /// Raised after an instance has been restored from a save state.
        /// </summary>
        public event Action<IAssetInstance> ShowAssetRequested;

        /// <summary>
        /// Will be invoked when a dirty asset instance has been removed from the staging
        /// and a new instance for the same asset has been obtained.
        /// </summary>
        public event Action<IAssetInstance> RefreshAssetRequested;

        public event Action<IProgressItemLoader, LoadingStartedEventArgs> LoadingStarted;
        public event Action<IProgressItemLoader, ItemLoadingEventArgs> ItemLoading;
        public event Action<IProgressItemLoader, ItemLoadedEventArgs> ItemLoaded;
        public event Action<IProgressItemLoader, LoadingFinishedEventArgs> LoadingFinished;

        public void RegisterRequiredAssets(IEnumerable<string> assetIDs)
        {
            // Being a set, an ID registered twice is held once.
            _requiredAssetIDs.AddRange(assetIDs);
        }

        public void RegisterPrepareAssets(IEnumerable<string> assetIDs)
        {
            _prepareAssetIDs.AddRange(assetIDs);
        }

        public IEnumerable<ISaveStateItem> GetActiveAssetSaveStates()
        {
            // The Where and Select queries are lazy, so they read the instance list as it stands
            // when the result is enumerated.
            return GetActiveInstances().ConvertAllFilterNull<ISaveable>().Select(a => a.GetSaveState());
        }

        public void RestoreActiveAssetsFromSaveStates(IEnumerable<ISaveStateItem> assetSaveStates)
        {
            // The method is synchronous, so the missing initialization is reported by throwing
            // rather than by a rejected promise.
            if (!_isInitialized)
            {
                throw new Exception(
                    $"Please call {GetType()}.{nameof(InstantiateAssetsAsync)}() before calling {nameof(RestoreActiveAssetsFromSaveStates)}");
            }

            // Count() enumerates the sequence once here, and the loop below enumerates it again.
            if (assetSaveStates == null || assetSaveStates.Count() == 0)
            {
                return;
            }

            foreach (ISaveStateItem saveState in assetSaveStates)
            {
                // A save state whose ID matches no held instance is skipped without any message.
                FindAndRestoreAssetWithSaveState(saveState);
            }
        }

        /// <summary>
        /// Each action is a factory, so Promise.Sequence starts the next load only after the
        /// previous one resolves; a rejection stops the sequence, later IDs are not loaded and
        /// LoadingFinished is not raised.
        /// </summary>
        public IPromise InstantiateAssetsAsync(List<string> assetIDs)
        {
            if (!_isInitialized)
            {
                return Promise.Rejected(new Exception($"Staging {Tag} is not initialized"));
            }

            // Resets the loaded counter and announces the item count, e.g. NItems 3 for three IDs.
            OnLoadingStarted(assetIDs.Count);

            List<Func<IPromise>> actions = new List<Func<IPromise>>();
            foreach (string assetID in assetIDs)
            {
                // Since C# 5 each foreach iteration has its own assetID, so each action captures
                // its own ID.
                actions.Add(() =>
                    InstantiateAndAddAssetAsync(assetID).Then((instance) => OnItemLoaded(assetID)));
            }

            return Promise.Sequence(actions).Then(() => OnLoadingFinished(assetIDs.Count));
        }

        public IPromise InitializeAsync()
        {
            // A second call resolves at once without raising the loading events again.
            if (_isInitialized)
            {
                return Promise.Resolved();
            }

            // Set before InitializeCompleted runs, because that method rejects while the flag is
            // false.
            _isInitialized = true;

            return InitializeCompleted();
        }

        public IPromise InitializeCompleted()
        {
            if (!_isInitialized)
            {
                return Promise.Rejected(new Exception($"Staging {Tag} is not initialized"));
            }

            // Started and finished are raised back to back with the required count; nothing is
            // loaded on this path.
            OnLoadingStarted(_requiredAssetIDs.Count);

            OnLoadingFinished(_requiredAssetIDs.Count);

            return Promise.Resolved();
        }

        public IPromise PrepareAssetsAsync()
        {
            // IDs already held resolve to their existing instance inside
            // InstantiateAndAddAssetAsync.
            return InstantiateAssetsAsync(_prepareAssetIDs);
        }

        public void PrepareRemainAssets()
        {
            // E.g. required {A, B, C} with A already held leaves {B, C} to load in the background.
            List<string> assetCacheIds = new List<string>();
            foreach (var VARIABLE in _assetInstances)
            {
                assetCacheIds.Add(VARIABLE.AssetID);
            }

            _remainAssetIDs.Clear();
            _remainAssetIDs.AddRange(_requiredAssetIDs);
            _remainAssetIDs.ExceptWith(assetCacheIds);
            _remainAssetIDs.Distinct();
            Debug.Log("PrepareRequiredAssets:" + _remainAssetIDs.Count);

            // The old coroutine may still be suspended inside a foreach over the set that was just
            // cleared and refilled; stopping it keeps that enumeration from resuming.
            if (_prepareRemainAssetIDsTask != null)
            {
                _prepareRemainAssetIDsTask.Stop();
            }
            
            _prepareRemainAssetIDsTask = new CoroutineTask(InstantiateRemainAssets());
            _prepareRemainAssetIDsTask.Finished += OnPrepareRemainAssetsFinish;
            _prepareRemainAssetIDsTask.Start();
        }

        /// <summary>
        /// Loads one ID at a time, polling bNext each frame until its promise settles and waiting
        /// one more frame before the next ID. It calls the asset manager directly, so no
        /// ItemLoading or ItemLoaded events are raised, and a failed ID is logged while the loop
        /// moves on.
        /// </summary>
        private IEnumerator InstantiateRemainAssets()
        {
            if (_remainAssetIDs == null || _remainAssetIDs.Count <= 0)
            {
                yield break;
            }

            bool bNext = false;
            Debug.Log("Start Prepare asset count:"+ _remainAssetIDs.Count);

            foreach (string assetID in _remainAssetIDs)
            {
                try
                {
                    bNext = false;
                    // Done carries both handlers, so success and failure alike release the wait
                    // below and a rejection ends here instead of propagating.
                    _assetManager.GetInstanceAsync(assetID).Then(instance => InitAndAddAssetInstanceAsync(instance)).Done(instance => { bNext = true; }, ex =>
                    {
                        bNext = true;
                        Debug.LogFormat("Finish Prepare asset id:{0}, err:{1}", assetID,ex.Message);
                    });
                }
                catch (Exception e)
                {
                    Debug.LogError($"{"InstantiateRemainAssets"}:" + e.Message);
                }

                // In a Unity coroutine, yielding null resumes on the next frame.
                while (!bNext)
                {
                    yield return null;
                }

                yield return null;
            }
        }

        private void OnPrepareRemainAssetsFinish(bool manual)
        {
            Debug.Log("OnPrepareRemainAssetsFinish:"+manual);
        }

        /// <summary>
        /// An empty ID is rejected before the initialization check.
        /// </summary>
        public IPromise<IAssetInstance> GetInstanceAsync(string assetID)
        {
            if (string.IsNullOrEmpty(assetID))
            {
                return Promise<IAssetInstance>.Rejected(new Exception($"Empty asset ID in {GetType()}.{nameof(GetInstanceAsync)}()"));
            }

            if (!_isInitialized)
            {
                return Promise<IAssetInstance>.Rejected(new Exception($"Staging {Tag} is not initialized"));
            }

            return GetOrInstantiateAssetAsync(assetID);
        }

        /// <summary>
        /// Only instances held here are accepted; their inputs are resolved again in sequence.
        /// </summary>
        public IPromise<IAssetInstance> RefreshAssetInputsAsync(IAssetInstance assetInstance)
        {
            if (!_isInitialized)
            {
                return Promise<IAssetInstance>.Rejected(new Exception($"Staging {Tag} is not initialized"));
            }

            if (assetInstance == null || !_assetInstances.Contains(assetInstance))
            {
                return Promise<IAssetInstance>.Rejected(new Exception($"Asset instance {assetInstance} does not belong to staging {Tag}"));
            }

            return ResolveAssetInputsAsync(assetInstance);
        }

        public IEnumerable<IAssetInstance> GetActiveInstances()
        {
            // Lazy: IsActive is read when the result is enumerated, not now.
            return _assetInstances.Where(a => a.IsActive);
        }

        /// <summary>
        /// Stops the background load first so it cannot add instances during teardown; prepare IDs
        /// are kept, so a later PrepareAssetsAsync loads them again.
        /// </summary>
        public void Reset() { 
            if (!_isInitialized)
            {
                return;
            }

            if (_prepareRemainAssetIDsTask != null)
            {
                _prepareRemainAssetIDsTask.Stop();
                _prepareRemainAssetIDsTask = null;
            }
            
            foreach (IAssetInstance assetInstance in _assetInstances)
            {
                DestroyAssetInstanceIfPossible(assetInstance);
            }

            _assetInstances.Clear();
            _requiredAssetIDs.Clear();
            _remainAssetIDs.Clear();
            _loadedAssetCount = 0;
            _isInitialized = false;
        }

        /// <summary>
        /// Object.Destroy removes the container at the end of the current frame, not immediately.
        /// </summary>
        public void Destroy() {
            if (_isInitialized)
            {
                Reset();
            }

            if (_containerTransform != null)
            {
                Object.Destroy(_containerTransform.gameObject);
            }
        }

        public override string ToString()
        {
            return $"Staging [{Tag}]";
        }

        /// <summary>
        /// With reuse off, control passes to InstantiateAndAddAssetAsync, which itself returns a
        /// held instance for the ID if it finds one.
        /// </summary>
        IPromise<IAssetInstance> GetOrInstantiateAssetAsync(string assetID)
        {
            if (!HasAssetInstance(assetID) || !_reuseAssetInstances)
            {
                return InstantiateAndAddAssetAsync(assetID);
            }

            return Promise<IAssetInstance>.Resolved(GetAssetInstance(assetID));
        }

        IPromise<IAssetInstance> InstantiateAndAddAssetAsync(string assetID)
        {
            IAssetInstance existingInstance = _assetInstances.Find(item => item.AssetID == assetID);
            if (existingInstance != null)
            {
                Debug.Log("Asset has been instantiated before:" + assetID);
                return Promise<IAssetInstance>.Resolved(existingInstance);
            }

            // Load progress is forwarded as ItemLoading events for this ID.
            return _assetManager.GetInstanceAsync(assetID).Progress(progress => { OnItemLoading(assetID, progress); }).Then(instance => InitAndAddAssetInstanceAsync(instance));
        }

        IPromise<IAssetInstance> InitAndAddAssetInstanceAsync(IAssetInstance assetInstance)
        {
            if (!_isInitialized)
            {
                return Promise<IAssetInstance>.Rejected(new Exception($"Staging {Tag} cannot add asset instance {assetInstance.AssetID} since it is not initialized"));
            }

            if (assetInstance == null)
            {
                return Promise<IAssetInstance>.Rejected(new Exception("Null asset instance in staging " + Tag));
            }

            // Added before inputs are resolved, so UpdateAssetInputInstance finds this instance as
            // a parent in the list.
            _assetInstances.Add(assetInstance);

            if (assetInstance is ILiveRefreshable liveRefreshable)
            {
                liveRefreshable.BecameDirty += AssetInstance_BecameDirty;
            }
            // New instances start parked under the container until a usage change moves them.
            AddToUnusedAssetContainer(assetInstance);

            if (assetInstance.UsageTracker != null)
            {
                assetInstance.UsageTracker.UsageStateChanged += AssetInstance_UsageStateChanged;
            }

            return ResolveAssetInputsAsync(assetInstance);
        }

        /// <summary>
        /// Inputs resolve one after another and the instance is returned after the last one; a
        /// failing input rejects the whole promise.
        /// </summary>
        IPromise<IAssetInstance> ResolveAssetInputsAsync(IAssetInstance assetInstance)
        {
            if (assetInstance is IAssetInputCapable assetInputCapable)
            {
                List<Func<IPromise>> actions = new List<Func<IPromise>>();
                foreach (IAssetInputCapability assetInput in assetInputCapable.AssetInputs)
                {
                    actions.Add(() => InitializeAssetInputAsync(assetInput));
                }

                return Promise.Sequence(actions).Then(() => Promise<IAssetInstance>.Resolved(assetInstance));
            }

            return Promise<IAssetInstance>.Resolved(assetInstance);
        }

        IPromise InitializeAssetInputAsync(IAssetInputCapability assetInput)
        {
            // Keeps the input tracked, so a later change of its required ID is resolved
            // automatically.
            assetInput.RequiredAssetChanged += AssetInput_RequiredAssetChanged;

            return ResolveAssetInputAsync(assetInput);
        }

        void AssetInput_RequiredAssetChanged(IAssetInputCapability assetInput)
        {
            // No caller waits on this; Done ends the chain.
            ResolveAssetInputAsync(assetInput).Done();
        }

        IPromise ResolveAssetInputAsync(IAssetInputCapability assetInput)
        {
            // An input without a required ID has nothing to load and resolves at once.
            if (string.IsNullOrEmpty(assetInput.RequiredAssetID))
            {
                return Promise.Resolved();
            }

            // The required asset goes through the same path, so its own inputs are resolved
            // recursively.
            return GetOrInstantiateAssetAsync(assetInput.RequiredAssetID).Then(assetInstance => UpdateAssetInputInstance(assetInput, assetInstance));
        }

        void UpdateAssetInputInstance(IAssetInputCapability assetInput, IAssetInstance assetInstance)
        {
            // Drops a stale result: if an input wanted A, then switched to B before A arrived, A
            // is ignored and B's resolution sets the instance.
            if (assetInput.RequiredAssetID != assetInstance.AssetID)
            {
                return;
            }

            // The input is set only when its parent is held by this staging; otherwise an error is
            // logged.
            if (assetInput.ParentAssetInstance != null && _assetInstances.Contains(assetInput.ParentAssetInstance))
            {
                assetInput.SetAssetInputInstance(assetInstance);
            }
            else
            {
                Debug.LogErrorFormat("Parent asset instance is not set for asset input {0} or parent is not found in staging {1}", assetInput.ID, Tag);
            }
        }

        bool HasAssetInstance(string assetID)
        {
            if (string.IsNullOrEmpty(assetID))
            {
                return false;
            }

            return _assetInstances.Exists(a => a.AssetID == assetID);
        }

        IAssetInstance GetAssetInstance(string assetID)
        {
            return _assetInstances.FirstOrDefault(a => a.AssetID == assetID);
        }

        bool HasActiveAssetInstance(string assetID)
        {
            return _assetInstances.Exists(a => a.AssetID == assetID && a.IsActive);
        }

        void AddToUnusedAssetContainer(IAssetInstance assetInstance)
        {
            // Only MonoBehaviour instances have a transform to reparent; other instances are left
            // where they are.
            MonoBehaviour component = assetInstance as MonoBehaviour;
            if (component != null && _containerTransform != null)
            {
                component.transform.SetParent(_containerTransform);
            }
        }

        void AssetInstance_UsageStateChanged(IAssetInstance assetInstance)
        {
            // An instance that stops being used is parked back under the container.
            if (!assetInstance.UsageTracker.IsInUse)
            {
                AddToUnusedAssetContainer(assetInstance);
            }
        }

        void DestroyAssetInstanceIfPossible(IAssetInstance assetInstance)
        {
            if (assetInstance is IAssetUsageTracker)
            {
                ((IAssetUsageTracker)assetInstance).UsageStateChanged -= AssetInstance_UsageStateChanged;
            }

            // Only MonoBehaviour instances have a GameObject to destroy; other instances are only
            // dropped when Reset clears the list.
            MonoBehaviour component = assetInstance as MonoBehaviour;
            if (component != null)
            {
                UnityEngine.Object.Destroy(component.gameObject);
            }
        }

        void FindAndRestoreAssetWithSaveState(ISaveStateItem saveState)
        {
            // The saved entity ID is matched against asset IDs, taking the first held instance
            // with that ID.
            var instance = GetAssetInstance(saveState.SavedEntityID);

            // The instance must be ILoadable to restore; only then is it shown.
            if (instance is ILoadable loadable)
            {
                loadable.RestoreFromSaveState(saveState);
                OnShowAssetRequested(instance);
            }
        }

        void OnShowAssetRequested(IAssetInstance assetInstance)
        {
            if (ShowAssetRequested != null)
            {
                ShowAssetRequested(assetInstance);
            }
        }

        void AssetInstance_BecameDirty(IAssetInstance assetInstance)
        {
            ((ILiveRefreshable)assetInstance).BecameDirty -= AssetInstance_BecameDirty;

            // With the old instance removed, InstantiateAndAddAssetAsync finds no holder for the
            // ID, unless another instance with that ID is held, and requests a new one from the
            // asset manager.
            _assetInstances.Remove(assetInstance);
            InstantiateAndAddAssetAsync(assetInstance.AssetID).Done(newInstance => OnRefreshAssetRequested(newInstance));
        }


        void OnRefreshAssetRequested(IAssetInstance assetInstance)
        {
            if (RefreshAssetRequested != null)
            {
                RefreshAssetRequested(assetInstance);
            }
        }

        void OnLoadingStarted(int nItems)
        {
            // Each new loading phase counts from zero.
            _loadedAssetCount = 0;

            if (LoadingStarted != null)
            {
                LoadingStarted(this, new LoadingStartedEventArgs { NItems = nItems });
            }
        }

        void OnLoadingFinished(int nItems)
        {
            if (LoadingFinished != null)
            {
                LoadingFinished(this, new LoadingFinishedEventArgs { NItems = nItems });
            }
        }

        void OnItemLoading(string id, float itemProgress)
        {
            if (ItemLoading != null)
            {
                ItemLoading(this,
                    new ItemLoadingEventArgs { DisplayText = "Loading asset " + id, ItemProgress = itemProgress });
            }
        }

        void OnItemLoaded(string id)
        {
            // E.g. the second item of three required IDs reports "2 of 3".
            _loadedAssetCount += 1;

            var displayText = $"Staging loaded asset {id} ({_loadedAssetCount} of {_requiredAssetIDs.Count}) {CurrentLoadingProgress}, {_loadedAssetCount}, {_requiredAssetIDs.Count}";
            if (ItemLoaded != null)
            {
                ItemLoaded(this, new ItemLoadedEventArgs { DisplayText = displayText });
            }
        }

        #endregion

        /// <summary>
        /// Loads nothing: it only logs a warning and resolves.
        /// </summary>
        public IPromise InstantiateRegisteredAssetsAsync()
        {
            Debug.LogWarning("PELRIMEX -> InstantiateRegisteredAssetsAsync");
            return Promise.Resolved();
        }
    }
}
