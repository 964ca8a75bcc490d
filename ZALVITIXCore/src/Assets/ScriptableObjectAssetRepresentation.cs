/*
 * Represents an asset stored as a ScriptableObject that must also be of type T. InitializeAsync
 * loads the object through a content loader and uses a placeholder only when loading rejects.
 * GetAssetInstanceAsync clones the stored object, casts the clone to T, initializes it and runs
 * the PerformCustomInitialization hook. Setup failures are logged and reported as a resolved
 * promise carrying null.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class ScriptableObjectAssetRepresentation<T> : IAssetRepresentation where T : class, IAssetInstance
    {
        public string AssetID { get; private set; }

        public string Name { get; private set; }

        public bool IsPackageLoaded => _prefabLoader.AssetPackage.IsLoaded;

        public bool IsInitialized => _assetObject != null;

        public IBaseContainer<IAssetProperty> AssetProperties { get; private set; }

        public UnityEngine.Object RawAssetContent
        {
            get { return _assetObject; }
            // Any value that is not a ScriptableObject becomes null and clears the stored object,
            // whereas the prefab representation keeps its old prefab.
            set { SetAssetObject(value as ScriptableObject); }
        }

        private readonly Func<T> _getPlaceholder;

        private IAssetPackageContentLoader<ScriptableObject> _prefabLoader;
        private ScriptableObject _assetObject;

        public ScriptableObjectAssetRepresentation(
            string assetID,
            string name,
            IEnumerable<IAssetProperty> assetProperties,
            IAssetPackageContentLoader<ScriptableObject> assetPackageContentLoader,
            Func<T> getPlaceholder)
        {
            AssetID = assetID;
            Name = name;
            AssetProperties = new BaseContainer<IAssetProperty>(assetProperties);
            _prefabLoader = assetPackageContentLoader;
            _getPlaceholder = getPlaceholder;
        }

        public IPromise LoadPackageAsync()
        {
            return _prefabLoader.AssetPackage.LoadAsync();
        }

        public IPromise InitializeAsync()
        {
            if (IsInitialized)
            {
                return Promise.Resolved();
            }

            // A load that resolves with null stores null and logs an error without falling back to
            // the placeholder. IsInitialized then stays false, and later instance requests reject.
            return _prefabLoader.LoadContentFromAssetPackageAsync()
                .Then(assetObject => SetAssetObject(assetObject))
                .Catch((ex) =>
                {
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

            // Each call clones the stored object. Setup errors, including a wrong type, are logged
            // and resolve with null.
            return SetupAssetInstanceAsync(Instantiate(_assetObject))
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
            // Reached when the clone is not a T: the as-cast in Instantiate gives null, so setup
            // rejects, and GetAssetInstanceAsync logs the error and yields null.
            if (assetInstance == null)
            {
                return Promise<IAssetInstance>.Rejected(new Exception(string.Format("Asset object is not of type {0}", typeof(T))));
            }

            return assetInstance.InitAsync(AssetID, Name, AssetProperties)
                .Then(() => PerformCustomInitialization(assetInstance))
                .Then(() => Promise<IAssetInstance>.Resolved(assetInstance));
        }

        private void SetAssetObject(ScriptableObject assetObject)
        {
            // The object is stored even when it is not a T, so IsInitialized becomes true. For
            // example, a ScriptableObject of another type passes initialization, but every
            // GetAssetInstanceAsync call then resolves with null.
            _assetObject = assetObject;
            if (_assetObject == null || !(_assetObject is T))
            {
                Debug.LogErrorFormat("{0} requires asset object of type {1}", GetType(), typeof(T));
            }
        }

        private void InitWithPlaceholder()
        {
            // A placeholder that is not a ScriptableObject becomes null through the as-cast, which
            // logs an error and leaves the representation uninitialized.
            SetAssetObject(_getPlaceholder() as ScriptableObject);
        }

        private T Instantiate(ScriptableObject assetObject)
        {
            return UnityEngine.Object.Instantiate(assetObject) as T;
        }
    }
}
