/*
 * Serves one sprite, picked by content ID, from an ImageAssetCollection that a wrapped loader
 * fetches. The first call loads the collection and caches it in this loader. Later calls read the
 * sprite from the cached collection and resolve immediately without loading again.
 */
using UnityEngine;
using RSG;

namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// Loads an image from an asset package containing multiple images
    /// </summary>
    public class ImageAssetCollectionContentLoader : IAssetPackageContentLoader<Sprite>
    {
        public IAssetPackage AssetPackage => _imageCollectionLoader.AssetPackage;
        private readonly IAssetPackageContentLoader<ImageAssetCollection> _imageCollectionLoader;
        private readonly string _contentID;

        private ImageAssetCollection _imageAssetCollection;

        public ImageAssetCollectionContentLoader(IAssetPackageContentLoader<ImageAssetCollection> imageCollectionLoader,
                                                 string contentID)
        {
            _imageCollectionLoader = imageCollectionLoader;
            _contentID = contentID;
        }

        public IPromise<Sprite> LoadContentFromAssetPackageAsync()
        {
            if (_imageAssetCollection != null)
            {
                var imageFromCollection = _imageAssetCollection.GetSprite(_contentID);
                return Promise<Sprite>.Resolved(imageFromCollection);
            }

            // The first Then stores the collection and passes it on; the second looks up the
            // sprite by name, which gives null with a logged error if the collection lacks it.
            return _imageCollectionLoader.LoadContentFromAssetPackageAsync()
                .Then(imageAssetCollection => _imageAssetCollection = imageAssetCollection)
                .Then(imageAssetCollection => _imageAssetCollection.GetSprite(_contentID));
        }
    }
}
