/*
 * Represents an asset delivered as a prefab GameObject, whose component of type T is the asset
 * instance. InitializeAsync loads the prefab through a content loader and falls back to a
 * placeholder's GameObject when the result is null or loading fails. GetAssetInstanceAsync then
 * clones the prefab, initializes the clone's T component and runs the PerformCustomInitialization
 * hook. Instances that implement ILiveRefreshable are recorded, and replacing the prefab later
 * marks them dirty.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class PrefabAssetRepresentation<T> : IAssetRepresentation, IAssetPackageContent where T : class, IAssetInstance
    {
        public string AssetID { get; private set; }

        public string Name { get; private set; }

        public UnityEngine.Object RawAssetContent
        {
            get { return _prefab; }
            set { SetPrefab(value as GameObject); }
        }

        public bool IsPackageLoaded => _prefabLoader.AssetPackage.IsLoaded;

        public bool IsInitialized => _prefab != null;

        public IBaseContainer<IAssetProperty> AssetProperties { get; private set; }

        private readonly Func<T> _getPlaceholder;

        private readonly IAssetPackageContentLoader<GameObject> _prefabLoader;
        private GameObject _prefab;

        /// <summary>
        /// Every created instance that implements ILiveRefreshable, in creation order;
        /// SetInstancesDirty walks this list.
        /// </summary>
        private readonly List<ILiveRefreshable> _refreshableInstances;

        public PrefabAssetRepresentation(
            string assetID,
            string name,
            IEnumerable<IAssetProperty> assetProperties,
            IAssetPackageContentLoader<GameObject> assetPackageContentLoader,
            Func<T> getPlaceholder)
        {
            AssetID = assetID;
            Name = name;
            AssetProperties = new BaseContainer<IAssetProperty>(assetProperties);
            _prefabLoader = assetPackageContentLoader;
            _getPlaceholder = getPlaceholder;
            _refreshableInstances = new List<ILiveRefreshable>();
        }

        public IPromise LoadPackageAsync()
        {
            return _prefabLoader.AssetPackage.LoadAsync();
        }

        public IPromise InitializeAsync()
        {
            // Once a prefab is held this returns at once, so repeated calls neither reload nor
            // replace it.
            if (IsInitialized)
            {
                return Promise.Resolved();
            }

            return _prefabLoader.LoadContentFromAssetPackageAsync()
                .Then((prefab) =>
                {
                    if (prefab != null)
                    {
                        SetPrefab(prefab);
                    }
                    else
                    {
                        InitWithPlaceholder();
                    }
                })
                .Catch((ex) =>
                {
                    // Load errors are logged at info level and absorbed, so the returned promise
                    // resolves even when the placeholder is used.
                    Debug.Log(string.Format("Using placeholder for asset {0} due to asset loading error :{1}", AssetID, ex));
                    InitWithPlaceholder();
                });
        }

        public IPromise<IAssetInstance> GetAssetInstanceAsync()
        {
            if (!IsInitialized)
            {
                return Promise<IAssetInstance>.Rejected(new Exception("Asset is not initialized. Please call InitializeAsync before GetAssetInstanceAsync"));
            }

            // Setup failures are logged and become a resolved promise carrying null, so callers
            // must check the instance rather than wait for a rejection.
            return SetupAssetInstanceAsync(InstantiatePrefab(_prefab))
                .Catch((ex) =>
                {
                    Debug.LogError(String.Format("{0} {1} caught error: {2}", GetType(), Name, ex));
                    return null;
                });
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            AssetProperties.Clear();
            AssetProperties.AddRange(assetProperties);
        }

        public Type GetAssetInstanceType()
        {
            return typeof(T);
        }

        protected virtual void PerformCustomInitialization(T assetInstance) { }

        protected virtual void PerformCustomUninitialization(T assetInstance) { }

        private IPromise<IAssetInstance> SetupAssetInstanceAsync(T assetInstance)
        {
            var refreshableInstance = assetInstance as ILiveRefreshable;
            if (refreshableInstance != null)
            {
                _refreshableInstances.Add(refreshableInstance);
            }

            return assetInstance.InitAsync(AssetID, Name, AssetProperties)
                .Then(() => PerformCustomInitialization(assetInstance))
                .Then(() => Promise<IAssetInstance>.Resolved(assetInstance));
        }

        private void SetPrefab(GameObject prefab)
        {
            // A prefab without a T component is refused with an error, and the previous prefab, if
            // any, is kept. This is why InstantiatePrefab always finds a T on the clone.
            if (prefab == null || prefab.GetComponent<T>() == null)
            {
                Debug.LogErrorFormat("{0} requires a prefab with a component of type {1}", GetType(), typeof(T));
            }
            else
            {
                var oldPrefab = _prefab;
                _prefab = prefab;

                // Only a real replacement triggers a refresh; the first assignment, or assigning
                // the same prefab again, leaves instances untouched.
                if (oldPrefab != null && oldPrefab != _prefab)
                {
                    SetInstancesDirty();   
                }
            }
        }

        private void SetInstancesDirty()
        {
            for (int i = _refreshableInstances.Count - 1;i >= 0;i--)
            {
                _refreshableInstances[i].SetDirty();
            }
        }

        private void InitWithPlaceholder()
        {
            // The placeholder's GameObject becomes the prefab and goes through the same T check in
            // SetPrefab. A placeholder GameObject without a T component therefore leaves the
            // representation uninitialized.
            var monoBehaviour = _getPlaceholder() as MonoBehaviour;
            SetPrefab(monoBehaviour.gameObject);
        }

        private T InstantiatePrefab(GameObject prefab)
        {
            // Each call creates a new clone and leaves the prefab itself untouched.
            var gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
            return gameObject.GetComponent<T>();
        }
    }
}
