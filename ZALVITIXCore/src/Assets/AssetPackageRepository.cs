/*
 * Keeps asset packages by ID and drives their loading. Each ID is registered once.
 * DownloadAssetPackageAsync loads a single package on demand, while DownloadAllAssetPackagesAsync
 * loads every registered package one after another through Promise.Sequence and skips those
 * already loaded. UnloadAll unloads each package and then empties the registry, so packages must
 * be registered again before they can be looked up or downloaded.
 */
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// Registry for asset packages (Unity's AssetBundle etc.)
    /// </summary>
    public class AssetPackageRepository
    {
        /// <summary>
        /// Keyed by IAssetPackage.ID; the first package registered for an ID is kept and later ones
        /// are ignored.
        /// </summary>
        private readonly Dictionary<string, IAssetPackage> _assetPackages;

        public AssetPackageRepository()
        {
            _assetPackages = new Dictionary<string, IAssetPackage>();
        }

        public void RegisterAssetPackage(IAssetPackage assetPackage)
        {
            if (assetPackage == null)
            {
                Debug.LogErrorFormat("Null asset package in {0}.{1}()", GetType(), nameof(RegisterAssetPackage));
                return;
            }

            if (HasAssetPackage(assetPackage.ID))
            {
                Debug.LogErrorFormat("An asset package with ID {0} is already registered", assetPackage.ID);
                return;
            }

            // This line is reached only for an ID not yet present, so the indexer adds an entry
            // rather than overwriting one.
            _assetPackages[assetPackage.ID] = assetPackage;
        }

        public IAssetPackage GetAssetPackage(string assetPackageID)
        {
            if (!HasAssetPackage(assetPackageID))
            {
                return null;
            }

            return _assetPackages[assetPackageID];
        }

        public bool HasAssetPackage(string assetPackageID)
        {
            // Null or empty IDs count as unregistered instead of throwing from ContainsKey.
            if (string.IsNullOrEmpty(assetPackageID))
            {
                return false;
            }
            else
            {
                return _assetPackages.ContainsKey(assetPackageID);
            }
        }

        /// <summary>
        /// Downloads the asset package with the given ID
        /// </summary>
        public IPromise DownloadAssetPackageAsync(string assetPackageID)
        {
            if (!HasAssetPackage(assetPackageID))
            {
                // An unknown ID rejects the promise rather than returning a null package.
                return Promise.Rejected(new Exception("No asset package for ID: " + assetPackageID));
            }

            var assetPackage = _assetPackages[assetPackageID];

            // A loaded package resolves immediately, so repeated calls start no second load.
            if (assetPackage.IsLoaded)
            {
                return Promise.Resolved();
            }

            return assetPackage.LoadAsync();
        }

        /// <summary>
        /// Unloads all asset packages
        /// </summary>
        public void UnloadAll()
        {
            // Every package releases its data before the dictionary is cleared.
            foreach (var package in _assetPackages.Values)
            {
                package.Unload();
            }

            _assetPackages.Clear();
        }

        /// <summary>
        /// Downloads each asset package, from the first one to the last one
        /// </summary>
        public IPromise DownloadAllAssetPackagesAsync()
        {
            // Each entry is a delegate, so Promise.Sequence starts a package's load only after the
            // previous promise resolves; a rejection skips the remaining loads.
            List<Func<IPromise>> downloadCommands =
                new List<Func<IPromise>>(_assetPackages.Values.Count);

            foreach (var asset in _assetPackages.Values)
            {
                // C# gives each foreach iteration a fresh variable, so every lambda targets its
                // own package.
                downloadCommands.Add(() => DownloadAssetPackageIfNecessary(asset));
            }

            var promise = Promise.Sequence(downloadCommands);
            return promise;
        }

        private IPromise DownloadAssetPackageIfNecessary(IAssetPackage assetPackage)
        {
            if (assetPackage.IsLoaded)
            {
                return Promise.Resolved();
            }
            else
            {
                return assetPackage.LoadAsync();
            }
        }
    }

}
