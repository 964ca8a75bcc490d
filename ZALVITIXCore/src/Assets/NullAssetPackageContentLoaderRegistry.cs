/*
 * Loader registry for packages that do not support per-content loaders. HasLoader is always false
 * and GetLoader returns null. Both GetLoader and RegisterLoader log an error instead of doing
 * anything.
 */
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class NullAssetPackageContentLoaderRegistry : IAssetPackageContentLoaderRegistry
    {
        public IAssetPackageContentLoader<T> GetLoader<T>(string contentID) where T : Object
        {
            ShowError();
            return null;
        }

        public bool HasLoader(string contentID)
        {
            return false;
        }

        public void RegisterLoader<T>(string contentID, IAssetPackageContentLoader<T> loader) where T : Object
        {
            ShowError();
        }

        private void ShowError()
        {
            Debug.LogErrorFormat("{0} does not support registering content loaders for different content IDs", GetType());
        }
    }
}
