/*
 * Hands out one shared placeholder asset instance for each requested instance type, taken from a
 * serialized list of prefabs or assets. GetPlaceholderAssetData picks the first listed object
 * whose IAssetInstance matches the type. It instantiates a GameObject the first time and caches
 * the result by type, so later calls reuse it. The content ID it returns is the listed object's
 * name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Assets {
    public class PlaceholderAssetData {
        public IAssetInstance AssetObject { get; private set; }
        // ReSharper disable once UnusedAutoPropertyAccessor.Local
        public string ContentID { get; private set; }

        public PlaceholderAssetData(IAssetInstance assetObject, string contentID) {
            AssetObject = assetObject;
            ContentID = contentID;
        }
    }
    
    [CreateAssetMenu(fileName = "PlaceholderAssetDataSource", menuName = "Gamebook/Placeholder Asset Data Source")]
    public class PlaceholderAssetDataSource : ScriptableObject, IPlaceholderAssetDataSource
    {
#pragma warning disable 0649
        [SerializeField]
        List<UnityEngine.Object> _placeholderAssets;
        /// <summary>
        /// Created on first use by GetInstanceCache and keyed by the requested type, not by the
        /// listed asset.
        /// </summary>
        Dictionary<Type, IAssetInstance> _instanceCache;
#pragma warning restore 0649
        
        public PlaceholderAssetData GetPlaceholderAssetData<T>() where T : class, IAssetInstance {
            foreach (UnityEngine.Object asset in _placeholderAssets) {
                // This tests the listed object's own component without instantiating it;
                // instantiation happens only when the cache has no entry for T.
                if (GetAssetComponent(asset) is T) {
                    IAssetInstance placeholderAsset;
                    var cache = GetInstanceCache();
                    if (cache.ContainsKey(typeof(T))) {
                        placeholderAsset = cache[typeof(T)];
                    } else {
                        placeholderAsset = GetInstantiatedAssetComponent(asset);
                        cache.Add(typeof(T), placeholderAsset);
                    }
                    
                    return new PlaceholderAssetData(placeholderAsset, asset.name);
                }
            }
            
            Debug.LogError("Unable to find placeholder asset data for type: " + typeof(T));
            // Callers get null when no listed asset matches T.
            return null;
        }

        IAssetInstance GetAssetComponent(UnityEngine.Object assetObject) {
            if (assetObject is GameObject) {
                return (assetObject as GameObject).GetComponent<IAssetInstance>();
            }

            return assetObject as IAssetInstance;
        }

        IAssetInstance GetInstantiatedAssetComponent(UnityEngine.Object assetObject) {
            // GameObjects are cloned so that the placeholder is a scene instance; other objects,
            // such as ScriptableObject instances, are returned as they are and shared.
            if (assetObject is GameObject) {
                var instance = UnityEngine.Object.Instantiate(assetObject);
                return (instance as GameObject).GetComponent<IAssetInstance>();
            }

            return assetObject as IAssetInstance;
        }
        
        Dictionary<Type, IAssetInstance> GetInstanceCache() {
            if (_instanceCache == null) {
                _instanceCache = new Dictionary<Type, IAssetInstance>();
            }
            return _instanceCache;
        }
    }
}
