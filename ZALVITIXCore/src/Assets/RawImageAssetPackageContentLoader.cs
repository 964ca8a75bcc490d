/*
 * Turns the single Texture2D held by a loaded raw asset package into a Sprite. The promise is
 * rejected if the package is not loaded, and also if a loaded package holds a null texture.
 */
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// Loads an image from a raw asset package.
    /// IMPORTANT: This loader is *deprecated*. Use an ImageAssetCollection with multiple images instead!
    /// </summary>
    public class RawImageAssetPackageContentLoader : IAssetPackageContentLoader<Sprite>
    {
        public IAssetPackage AssetPackage => _assetPackage;
        private readonly IAssetPackage<Texture2D> _assetPackage;

        public RawImageAssetPackageContentLoader(IAssetPackage<Texture2D> assetPackage)
        {
            _assetPackage = assetPackage;
        }

        public RSG.IPromise<Sprite> LoadContentFromAssetPackageAsync()
        {
            if (!_assetPackage.IsLoaded)
            {
                return RSG.Promise<Sprite>.Rejected(new System.Exception(string.Format(
                    "Unable to load image asset content: asset package {0} is not downloaded.",
                    _assetPackage.ID)));
            }

            var texture = _assetPackage.RawAssetPackage;
            if (texture != null)
            {
                // A new Sprite is created on every call; nothing is cached.
                var sprite = CreateSprite(texture);
                return RSG.Promise<Sprite>.Resolved(sprite);
            }

            return RSG.Promise<Sprite>.Rejected(new System.Exception(
                string.Format("Null texture in {0}.{1}()", GetType(), nameof(LoadContentFromAssetPackageAsync))));
        }

        private Sprite CreateSprite(Texture2D texture)
        {
            // The rect spans the whole texture, for example from 0,0 to 512 by 256 for a 512 by
            // 256 texture, and the pivot (0.5, 0.5) centres the sprite.
            var sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            return sprite;
        }
    }
}
