using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// Basic asset manager for initializing and obtaining instances of assets.
    /// Also manages asset content overrides.
    /// </summary>
    public class AssetManager : IAssetInstanceSource
    {
        private readonly Dictionary<string, IAssetRepresentation> _assetRepresentations;
        private LocalAssetContentOverride _localAssetContentOverride;

        public AssetManager(LocalAssetContentOverride localAssetContentOverride = null)
        {
            _assetRepresentations = new Dictionary<string, IAssetRepresentation>();
            _localAssetContentOverride = localAssetContentOverride;

            if (_localAssetContentOverride != null)
            {
                _localAssetContentOverride.AssetContentOverrideChanged += OverrideAssetContent;
            }
        }

        /// <summary>
        /// Registers and asset representation in this manager
        /// </summary>
        public void RegisterAssetRepresentation(IAssetRepresentation asset)
        {
            if (asset == null)
            {
                Debug.LogError("Null asset in " + GetType());
                return;
            }

            if (HasAssetRepresentation(asset.AssetID))
            {
                Debug.LogError(GetType().ToString() + " already has asset representation registered with ID " + asset.AssetID);
                return;
            }

            _assetRepresentations.Add(asset.AssetID, asset);

            // Only package-backed assets get an override entry, matching OverrideAssetContent,
            // which only applies to IAssetPackageContent.
            if (asset is IAssetPackageContent && _localAssetContentOverride != null)
            {
                _localAssetContentOverride.AddAssetContentEntry(asset.AssetID, asset.Name);
            }
        }

        /// <summary>
        /// Checks if this manager has an asset representation registered with the given ID
        /// </summary>
        public bool HasAssetRepresentation(string assetID)
        {
            if (string.IsNullOrEmpty(assetID))
            {
                Debug.LogError(string.Format("Null or empty ID in {0}.{1}()", GetType(), nameof(HasAssetRepresentation)));
                return false;
            }

            return _assetRepresentations.ContainsKey(assetID);
        }

        /// <summary>
        /// Returns an asset representation registered with the given asset ID, if one exists
        /// </summary>
        public IAssetRepresentation GetAssetRepresentation(string assetID)
        {
            if (!HasAssetRepresentation(assetID))
            {
                return null;
            }

            return _assetRepresentations[assetID];
        }

        /// <summary>
        /// Returns an asset instance for the given registered asset ID
        /// </summary>
        public IPromise<IAssetInstance> GetInstanceAsync(string assetID)
        {
            if (!HasAssetRepresentation(assetID))
            {
                // Unknown or empty IDs reject immediately instead of resolving to null as
                // later failures do.
                return Promise<IAssetInstance>.Rejected(new Exception("Can't get asset instance for asset with ID: " + assetID));
            }

            var asset = _assetRepresentations[assetID];

            // Order matters: the package must be loaded before the asset is initialized, and
            // initialized before an instance is requested.
            return LoadAssetPackageIfNecessary(asset)
                .Then(() => InitializeAssetIfNecessary(asset))
                .Then<IAssetInstance>(() => GetInstanceAsync(asset))
                .Catch(ex =>
                {
                    Debug.LogError("Error obtaining asset instance for asset " + assetID + ": " + ex);
                    return null;
                });
        }

        /// <summary>
        /// Returns the type of the asset instance produced by an asset with the given asset ID
        /// </summary>
        public Type GetAssetInstanceType(string assetID)
        {
            // Unlike HasAssetRepresentation, a null ID here makes ContainsKey throw
            // ArgumentNullException.
            if (_assetRepresentations.ContainsKey(assetID))
            {
                return _assetRepresentations[assetID].GetAssetInstanceType();
            }

            return null;
        }

        /// <summary>
        /// Updated asset representation
        /// </summary>
        public void UpdateAssetRepresentation(IAssetRepresentation assetRepresentation)
        {
            if (!HasAssetRepresentation(assetRepresentation.AssetID))
            {
                Debug.LogError("Unable to update asset representation with asset ID " + assetRepresentation.AssetID + ": doesn't exist.");
                return;
            }

            // Only the properties are copied onto the registered representation; the passed object
            // itself is not stored.
            _assetRepresentations[assetRepresentation.AssetID].UpdateAssetProperties(assetRepresentation.AssetProperties);
        }

        /// <summary>
        /// Initializes each asset representation, starting from the first asset to the last one
        /// </summary>
        public IPromise InitializeAllAssetsAsync()
        {
            // Promise.Sequence starts each command only after the previous one resolves, so assets
            // initialize one at a time in dictionary order.
            List<Func<IPromise>> initAssetCommands =
                new List<Func<IPromise>>(_assetRepresentations.Values.Count);

            foreach (var asset in _assetRepresentations.Values)
            {
                // The lambda captures the loop variable; with foreach in C# 5 and later each
                // closure gets its own asset.
                initAssetCommands.Add(() => InitializeAssetIfNecessary(asset));
            }

            var promise = Promise.Sequence(initAssetCommands);
            return promise;
        }

        /// <summary>
        /// Reset all assets
        /// </summary>
        public void Reset()
        {
            // The override handler subscribed in the constructor stays attached; only the entries
            // are cleared.
            _assetRepresentations.Clear();

            if (_localAssetContentOverride != null)
            {
                _localAssetContentOverride.ClearAllEntries();
            }
        }

        private IPromise LoadAssetPackageIfNecessary(IAssetRepresentation asset)
        {
            var assetPackageRepresentation = asset as IAssetPackageContent;
            if (assetPackageRepresentation != null && !assetPackageRepresentation.IsPackageLoaded)
            {
                return assetPackageRepresentation.LoadPackageAsync();
            }
            else
            {
                return Promise.Resolved();
            }
        }

        private IPromise InitializeAssetIfNecessary(IAssetRepresentation asset)
        {
            if (asset.IsInitialized)
            {
                return Promise.Resolved();
            }
            else
            {
                return asset.InitializeAsync();
            }
        }

        private IPromise<IAssetInstance> GetInstanceAsync(IAssetRepresentation asset)
        {
            return asset.GetAssetInstanceAsync();
        }


        private void OverrideAssetContent(LocalAssetContentOverride.AssetContentData assetContentData)
        {
            // Overrides for IDs that are not registered are ignored.
            if (!HasAssetRepresentation(assetContentData.AssetID))
            {
                return;
            }

            var packageRepresentation = GetAssetRepresentation(assetContentData.AssetID) as IAssetPackageContent;
            if (packageRepresentation != null)
            {
                // Only raw content is replaced; whether an already initialized asset picks it up
                // depends on the representation.
                packageRepresentation.RawAssetContent = assetContentData.AssetContentOverride;
            }
        }
    }
}
