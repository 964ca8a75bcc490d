/*
 * Maps content IDs to typed content loaders so that one asset package can serve several pieces of
 * content. Loaders are stored under the non-generic interface and cast back to
 * IAssetPackageContentLoader<T> on lookup. Registration refuses empty IDs, null loaders and
 * duplicate IDs; it logs an error and leaves any existing entry untouched.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class AssetPackageContentLoaderRegistry : IAssetPackageContentLoaderRegistry
    {
        /// <summary>
        /// Keyed by content ID, with at most one loader per ID because RegisterLoader rejects
        /// duplicates.
        /// </summary>
        private readonly Dictionary<string, IAssetPackageContentLoader> _contentLoaders;


        public AssetPackageContentLoaderRegistry()
        {
            _contentLoaders = new Dictionary<string, IAssetPackageContentLoader>();
        }

        public void RegisterLoader<T>(string contentID, IAssetPackageContentLoader<T> loader) where T : Object
        {
            // Empty IDs are refused, matching HasLoader, which treats them as never
            // registered.
            if (string.IsNullOrEmpty(contentID))
            {
                Debug.LogErrorFormat("Empty content ID in {0}.{1}()", GetType(), nameof(RegisterLoader));
                return;
            }

            if (loader == null)
            {
                Debug.LogErrorFormat("Null {2} in {0}.{1}()", GetType(), nameof(RegisterLoader), typeof(IAssetPackageContentLoader));
                return;
            }

            if (HasLoader(contentID))
            {
                Debug.LogErrorFormat("{0} already has a {1} registered for content ID {2}",
                    GetType(), typeof(IAssetPackageContentLoader), contentID);
                return;
            }

            _contentLoaders.Add(contentID, loader);
        }

        public IAssetPackageContentLoader<T> GetLoader<T>(string contentID) where T : Object
        {
            if (!HasLoader(contentID))
            {
                return null;
            }

            // If the stored loader does not implement the interface for the requested T, the cast
            // gives null, so the lookup logs and returns null instead of throwing.
            var loader = _contentLoaders[contentID] as IAssetPackageContentLoader<T>;
            if (loader == null)
            {
                Debug.LogErrorFormat("{0} in {1} deos not match generic type {2}",
                    typeof(IAssetPackageContentLoader), GetType(), typeof(T));
                return null;
            }

            return loader;
        }

        public bool HasLoader(string contentID)
        {
            // Null or empty IDs report false before reaching ContainsKey, which throws on a null
            // key.
            if (string.IsNullOrEmpty(contentID))
            {
                return false;
            }

            return _contentLoaders.ContainsKey(contentID);
        }
    }
}
