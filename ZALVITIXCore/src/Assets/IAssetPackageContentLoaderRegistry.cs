namespace ZALVITIX.Core.Assets {
    using UnityEngine;

    /// <summary>
    /// Maps content IDs to typed content loaders.
    /// </summary>
    public interface IAssetPackageContentLoaderRegistry {
		/// <summary>
		/// Registers a type of asset package content loader for IAssetPackages identified by their contentID
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="contentID">content ID correx</param>
		/// <param name="loader">Loader.</param>
		void RegisterLoader<T>(string contentID, IAssetPackageContentLoader<T> loader) where T:Object;

        /// <summary>
        /// T should match the type the loader was registered with. HasLoader checks the content ID
        /// only, not the type.
        /// </summary>
        IAssetPackageContentLoader<T> GetLoader<T>(string contentID) where T : Object;

        /// <summary>
        /// Checks by content ID alone.
        /// </summary>
        bool HasLoader(string contentID);
    }
}
