/*
 * Picks the sprite loader for an image asset by the kind of package it belongs to. The placeholder
 * is supplied through a delegate.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Json.Linq;
using UnityEngine;

namespace ZALVITIX.Core.IO
{
    public class ImageAssetRepresentationJsonDeserializer : BaseAssetRepresentationJsonDeserializer
    {
        PlaceholderAssetData _placeholderAssetData;

        public ImageAssetRepresentationJsonDeserializer(PlaceholderAssetData placeholderAssetData,
                                                        IJsonDeserializer<IAssetProperty> assetPropertyDeserializer,
                                                        AssetPackageRepository assetPackageRepository)
            : base(assetPropertyDeserializer, assetPackageRepository)
        {
            _placeholderAssetData = placeholderAssetData;
        }

        protected override IAssetRepresentation CreateAssetRepresentation(
            string assetID, string contentID, string name, JToken bodyJson, IEnumerable<IAssetProperty> assetProperties, IAssetPackage assetPackage = null)
        {
            IAssetPackageContentLoader<Sprite> imageRendererLoader;
            // A Texture2D package is wrapped whole, so the package's image becomes the sprite
            // regardless of contentID.
            if (assetPackage is IAssetPackage<Texture2D>)
            {
                imageRendererLoader = new RawImageAssetPackageContentLoader(assetPackage as IAssetPackage<Texture2D>);
            }
            else if (assetPackage is IAssetPackage<AssetBundle>
                && (assetPackage as IAssetPackage).ContentLoaderRegistry.HasLoader(contentID))
            {
                imageRendererLoader = (assetPackage as IAssetPackage).ContentLoaderRegistry.GetLoader<Sprite>(contentID);
            }
            else
            {
                // A null package, an asset bundle package without a loader for contentID, or any
                // other package kind falls back to a loader over a NullAssetPackage.
                imageRendererLoader = new RawImageAssetPackageContentLoader(new NullAssetPackage<Texture2D>());
            }
            // The lambda reads _placeholderAssetData.AssetObject each time it is called, not now,
            // and gives null when that object is not an IImageAssetInstance.
            return new ImageAssetRepresentation(assetID, name, imageRendererLoader, () => _placeholderAssetData.AssetObject as IImageAssetInstance);
        }
    }
}
