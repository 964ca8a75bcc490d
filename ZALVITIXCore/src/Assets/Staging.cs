/*
 * Holds the asset instances for one staging area, loading them through the AssetManager and
 * keeping idle ones under a container GameObject. Callers register required asset IDs, and
 * InitializeAsync then marks the area initialized and creates each required asset one after
 * another, raising loading events as it goes. GetInstanceAsync later returns an existing instance
 * or loads a new one. Each added instance has its asset inputs resolved to other instances in the
 * same area, and an input is resolved again when its required asset changes. Instances that become
 * dirty are replaced by fresh loads, and Reset destroys all instances and clears the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.SaveState;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets {
    public class Staging : IStaging {
        public string Tag { get; private set; }

        public bool IsAlwaysRequired => true;
        public float LoadingWeight => 1f;
        /// <summary>
        /// Fraction of required assets loaded: 3 loaded out of 4 required gives 0.75, and no
        /// required assets gives 0 instead of dividing by zero.
        /// </summary>
        public float CurrentLoadingProgress => _requiredAssetIDs.Count > 0 ? (float)_loadedAssetCount / _requiredAssetIDs.Count : 0f; 

        public event Action<IAssetInstance> ShowAssetRequested;
        public event Action<IAssetInstance> RefreshAssetRequested;
        
        public event Action<IProgressItemLoader, LoadingStartedEventArgs> LoadingStarted;
        public event Action<IProgressItemLoader, ItemLoadingEventArgs> ItemLoading;
        public event Action<IProgressItemLoader, ItemLoadedEventArgs> ItemLoaded;
        public event Action<IProgressItemLoader, LoadingFinishedEventArgs> LoadingFinished;

        readonly AssetManager _assetManager;
        readonly Vector3 _containerPosition;
        
        readonly bool _reuseAssetInstances;
        readonly List<IAssetInstance> _assetInstances;
        /// <summary>
        /// This is a set, so registering the same ID twice loads it only once.
        /// </summary>
        readonly HashSet<string> _requiredAssetIDs;

        int _loadedAssetCount;
        bool _isInitialized;
        Transform _containerTransform;

        public Staging(AssetManager assetManager, bool reuseAssetInstances = true, string tag = null, Vector3 containerPosition = default) {
            _assetManager = assetManager;
            _containerPosition = containerPosition;
            _reuseAssetInstances = reuseAssetInstances;
            Tag = tag;
            _assetInstances = new List<IAssetInstance>();
            _requiredAssetIDs = new HashSet<string>();

            // The container is created in the scene at construction, so it exists even before
            // initialization; Destroy removes it.
            GameObject containerObject = new GameObject($"Staging [{Tag}]");
            _containerTransform = containerObject.transform;
            _containerTransform.localPosition = _containerPosition;
        }

        public void RegisterRequiredAssets(IEnumerable<string> assetIDs) {
            _requiredAssetIDs.AddRange(assetIDs);
        }

        public IEnumerable<ISaveStateItem> GetActiveAssetSaveStates() {
            // Only active instances that convert to ISaveable contribute a save state.
            List<ISaveable> savedInstances = GetActiveInstances().ConvertAllFilterNull<ISaveable>();
            return savedInstances.Select(a => a.GetSaveState());
        }

        public void RestoreActiveAssetsFromSaveStates(IEnumerable<ISaveStateItem> assetSaveStates) {
            // InitializeAsync must have run first, because the instances to restore have to exist
            // already.
            if (!_isInitialized) {
                throw new Exception($"Please call {GetType()}.{nameof(InstantiateRegisteredAssetsAsync)}() before calling {nameof(RestoreActiveAssetsFromSaveStates)}");
            }
            
            if (assetSaveStates == null || assetSaveStates.Count() == 0) {
                return;
            }

            foreach (ISaveStateItem saveState in assetSaveStates) {
                FindAndRestoreAssetWithSaveState(saveState);
            }
        }

        public IPromise InstantiateRegisteredAssetsAsync() {
            if (!_isInitialized) {
                return Promise.Rejected(new Exception($"Staging {Tag} is not initialized"));
            }

            // Resets the loaded counter so that progress starts again from 0 for this pass.
            OnLoadingStarted(_requiredAssetIDs.Count);
            var sequence = new List<Func<IPromise>>();
            foreach (var assetID in _requiredAssetIDs) {
                sequence.Add(() => InstantiateAndAddAssetAsync(assetID).
                        Then(instance => OnItemLoaded(assetID)));
            }
            // Promise.Sequence starts each load only after the previous one resolves, so assets
            // load one at a time and a single rejection stops the rest.
            return Promise.Sequence(sequence).Then(() => OnLoadingFinished(_requiredAssetIDs.Count));
        }

        public IPromise InitializeAsync() {
            if (_isInitialized) {
                return Promise.Resolved();
            }

            // The flag is set before loading because InstantiateRegisteredAssetsAsync and
            // InitAndAddAssetInstanceAsync reject while it is false; a second call resolves at
            // once without loading again.
            _isInitialized = true;
            return InstantiateRegisteredAssetsAsync();
        }
        
        public IPromise<IAssetInstance> GetInstanceAsync(string assetID) {
            if (string.IsNullOrEmpty(assetID)) {
                return Promise<IAssetInstance>.Rejected(new Exception($"Empty asset ID in {GetType()}.{nameof(GetInstanceAsync)}()"));
            }

            if (!_isInitialized) {
                return Promise<IAssetInstance>.Rejected(new Exception($"Staging {Tag} is not initialized"));
            }
            
            return GetOrInstantiateAssetAsync(assetID);
        }

        public IPromise<IAssetInstance> RefreshAssetInputsAsync(IAssetInstance assetInstance) {
            if (!_isInitialized) {
                return Promise<IAssetInstance>.Rejected(new Exception($"Staging {Tag} is not initialized"));
            }
            
            // Only instances added by this staging can be refreshed, because input parents must be
            // in the same list.
            if (assetInstance == null || !_assetInstances.Contains(assetInstance)) {
                return Promise<IAssetInstance>.Rejected(new Exception($"Asset instance {assetInstance} does not belong to staging {Tag}"));
            }
            
            return ResolveAssetInputsAsync(assetInstance);
        }
        
        public IEnumerable<IAssetInstance> GetActiveInstances() {
            return _assetInstances.Where(a => a.IsActive);
        }

        public void Reset() {
            if (!_isInitialized) {
                return;
            }

            foreach (var instance in _assetInstances) {
                DestroyAssetInstanceIfPossible(instance);
            }

            _assetInstances.Clear();
            _requiredAssetIDs.Clear();
            _loadedAssetCount = 0;

            // After Reset the required IDs are gone as well, so assets must be registered again
            // before InitializeAsync loads anything.
            _isInitialized = false;
        }

        public void Destroy() {
            if (_isInitialized) {
                Reset();
            }

            if (_containerTransform != null) {
                UnityEngine.Object.Destroy(_containerTransform.gameObject);
            }
        }

        public override string ToString() {
            return $"Staging [{Tag}]";
        }

        IPromise<IAssetInstance> GetOrInstantiateAssetAsync(string assetID) {
            // With reuse turned off, every request loads a new instance even when one with the
            // same ID already exists.
            if (HasAssetInstance(assetID) && _reuseAssetInstances) {
                return Promise<IAssetInstance>.Resolved(GetAssetInstance(assetID));
            }
            
            return InstantiateAndAddAssetAsync(assetID);
        }
        
        IPromise<IAssetInstance> InstantiateAndAddAssetAsync(string assetID) {
            // Progress from the asset manager for each item is passed on as ItemLoading events.
            return _assetManager.GetInstanceAsync(assetID).Progress(progress => OnItemLoading(assetID, progress)).
                Then(instance => InitAndAddAssetInstanceAsync(instance));
        }

        IPromise<IAssetInstance> InitAndAddAssetInstanceAsync(IAssetInstance assetInstance) {
            if (!_isInitialized) {
                return Promise<IAssetInstance>.Rejected(new Exception($"Staging {Tag} cannot add asset instance {assetInstance.AssetID} since it is not initialized"));
            }
            
            if (assetInstance == null) {
                return Promise<IAssetInstance>.Rejected(new Exception($"Null asset instance in staging {Tag}"));
            }

            // The instance is added to the list before its inputs resolve, so
            // UpdateAssetInputInstance can find it as a parent.
            _assetInstances.Add(assetInstance);
            if (assetInstance is ILiveRefreshable refreshableInstance) {
                refreshableInstance.BecameDirty += AssetInstance_BecameDirty;
            }
            
            // New instances start under the container until something uses them.
            AddToUnusedAssetContainer(assetInstance);
            
            if (assetInstance.UsageTracker != null) {
                assetInstance.UsageTracker.UsageStateChanged += AssetInstance_UsageStateChanged;
            }

            return ResolveAssetInputsAsync(assetInstance);
        }
        
        IPromise<IAssetInstance> ResolveAssetInputsAsync(IAssetInstance assetInstance) {
            // Inputs are resolved one after another, and the promise resolves with the instance
            // itself once all inputs are set.
            if (assetInstance is IAssetInputCapable inputCapableAsset) {
                var sequence = new List<Func<IPromise>>();
                foreach (var assetInput in inputCapableAsset.AssetInputs) {
                    sequence.Add(() => InitializeAssetInputAsync(assetInput));       
                }
                return Promise.Sequence(sequence).Then(() => Promise<IAssetInstance>.Resolved(assetInstance)); 
            }

            return Promise<IAssetInstance>.Resolved(assetInstance);
        }

        IPromise InitializeAssetInputAsync(IAssetInputCapability assetInput) {
            // Because of this subscription, every later change to the input's required asset
            // starts a new resolution without any further calls.
            assetInput.RequiredAssetChanged += AssetInput_RequiredAssetChanged;
            return ResolveAssetInputAsync(assetInput);
        }

        void AssetInput_RequiredAssetChanged(IAssetInputCapability assetInput) {
            ResolveAssetInputAsync(assetInput).Done();
        }
        
        IPromise ResolveAssetInputAsync(IAssetInputCapability assetInput) {
            if (string.IsNullOrEmpty(assetInput.RequiredAssetID)) {
                // An input with no required asset ID is left unchanged.
                return Promise.Resolved();
            }

            return GetOrInstantiateAssetAsync(assetInput.RequiredAssetID).
                Then(assetInstance => UpdateAssetInputInstance(assetInput, assetInstance));
        }
        
        void UpdateAssetInputInstance(IAssetInputCapability assetInput, IAssetInstance assetInstance) {
            // Example: an input asks for A, then switches to B while A is loading; when A arrives
            // the IDs differ and A is not assigned, and B's own resolution sets the input later.
            if (assetInput.RequiredAssetID != assetInstance.AssetID) {
                // during the async loading of asset content, a different asset was requested to be input
                return;
            }

            if (assetInput.ParentAssetInstance != null && _assetInstances.Contains(assetInput.ParentAssetInstance)) {
                assetInput.SetAssetInputInstance(assetInstance);
                return;
            }
            
            Debug.LogErrorFormat("Parent asset instance is not set for asset input {0} or parent is not found in staging {1}", assetInput.ID, Tag);
        }
        
        bool HasAssetInstance(string assetID) {
            if (string.IsNullOrEmpty(assetID)) {
                return false;
            }

            return _assetInstances.Exists(a => a.AssetID == assetID);
        }
        
        IAssetInstance GetAssetInstance(string assetID) {
            // Returns the first match; with reuse turned off, several instances may share the same
            // ID.
            return _assetInstances.FirstOrDefault(a => a.AssetID == assetID);
        }
        
        bool HasActiveAssetInstance(string assetID) {
            return _assetInstances.Exists(a => a.AssetID == assetID && a.IsActive);
        }

        void AddToUnusedAssetContainer(IAssetInstance assetInstance) {
            MonoBehaviour instanceObject = assetInstance as MonoBehaviour;
            // Only MonoBehaviour instances have a transform that can be moved under the container;
            // other instances are left where they are.
            if (instanceObject != null && _containerTransform != null) {
                var instanceTransform = instanceObject.transform;
                instanceTransform.SetParent(_containerTransform);
            }
        }
        
        void AssetInstance_UsageStateChanged(IAssetInstance assetInstance) {
            // Only a change to not-in-use moves the instance back under the container; becoming
            // used changes nothing here.
            if (!assetInstance.UsageTracker.IsInUse) {
                AddToUnusedAssetContainer(assetInstance);
            }
        }

        void DestroyAssetInstanceIfPossible(IAssetInstance assetInstance) {
            if (assetInstance is IAssetUsageTracker usageTracker) {
                usageTracker.UsageStateChanged -= AssetInstance_UsageStateChanged;
            }

            MonoBehaviour instanceObject = assetInstance as MonoBehaviour;
            if (instanceObject != null) {
                // Destroys the whole GameObject that the instance component belongs to.
                UnityEngine.Object.Destroy(instanceObject.gameObject);
            }
        }

        void FindAndRestoreAssetWithSaveState(ISaveStateItem saveState) {
            IAssetInstance instance = GetAssetInstance(saveState.SavedEntityID);
            // Only loadable instances can take a save state; other or unknown IDs are skipped
            // silently.
            if (instance is ILoadable loadableInstance) {
                loadableInstance.RestoreFromSaveState(saveState);
                // Restored instances are announced through ShowAssetRequested.
                OnShowAssetRequested(instance);
            }
        }

        void OnShowAssetRequested(IAssetInstance assetInstance) {
            ShowAssetRequested?.Invoke(assetInstance);
        }
        
        void AssetInstance_BecameDirty(IAssetInstance assetInstance) {
            (assetInstance as ILiveRefreshable).BecameDirty -= AssetInstance_BecameDirty;
            // The old instance is removed from the list before its replacement loads, so lookups
            // by ID do not return it in the meantime.
            _assetInstances.Remove(assetInstance);

            // The replacement goes through the normal add path, so it is placed under the
            // container, subscribed and has its inputs resolved before RefreshAssetRequested
            // fires.
            InstantiateAndAddAssetAsync(assetInstance.AssetID).Done(newInstance => OnRefreshAssetRequested(newInstance));
        }
        
        void OnRefreshAssetRequested(IAssetInstance assetInstance) {
            RefreshAssetRequested?.Invoke(assetInstance);
        }
        
        void OnLoadingStarted(int nItems) {
            _loadedAssetCount = 0;
            LoadingStarted?.Invoke(this, new LoadingStartedEventArgs { NItems = nItems });
        }
        
        void OnLoadingFinished(int nItems) {
            LoadingFinished?.Invoke(this, new LoadingFinishedEventArgs { NItems = nItems });
        }
        
        void OnItemLoading(string id, float itemProgress) {
            ItemLoading?.Invoke(this, new ItemLoadingEventArgs { DisplayText = "Loading asset " + id, ItemProgress = itemProgress });
        }

        void OnItemLoaded(string id) {
            _loadedAssetCount++;

            // For example, when the second of four assets finishes loading, the text shows count 2
            // and progress 0.5.
            string identifier = string.Format("Staging loaded asset {0} ({1} of {2}) {3}, {4}, {5}", id, _loadedAssetCount, _requiredAssetIDs.Count, CurrentLoadingProgress, 
                _loadedAssetCount, _requiredAssetIDs.Count);

            ItemLoaded?.Invoke(this, new ItemLoadedEventArgs { DisplayText = identifier });
        }
    }
}
