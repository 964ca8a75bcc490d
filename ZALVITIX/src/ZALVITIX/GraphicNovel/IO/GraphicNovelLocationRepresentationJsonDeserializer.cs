/*
 * Builds the representation of a graphic novel location asset, choosing between two forms by the
 * type of the asset package it receives. A package holding Texture2D content becomes a
 * RawImageLocationRepresentation over a raw image loader. Any other package, including none,
 * becomes a prefab representation loaded as a GameObject, together with a closure over the
 * placeholder asset.
 */
using System.Collections.Generic;
using UnityEngine;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.GraphicNovel.Assets;

namespace ZALVITIX.GraphicNovel.IO
{
    /// <summary>
    /// Deserialize a JSON representation to an <see cref="IGraphicNovelLocation"/> asset
    /// representation
    /// </summary>
    public class GraphicNovelLocationRepresentationJsonDeserializer :
        BaseAssetRepresentationJsonDeserializer
    {
        private readonly PlaceholderAssetData _placeholderAssetData;

        public GraphicNovelLocationRepresentationJsonDeserializer(
            PlaceholderAssetData placeholderAssetData,
            IJsonDeserializer<IAssetProperty> assetPropertyDeserializer,
            AssetPackageRepository assetPackageRepository)
            : base(assetPropertyDeserializer, assetPackageRepository)
        {
            _placeholderAssetData = placeholderAssetData;
        }

        protected override IAssetRepresentation CreateAssetRepresentation(
            string assetID,
            string contentID,
            string name,
            JToken bodyJson,
            IEnumerable<IAssetProperty> assetProperties,
            IAssetPackage assetPackage = null)
        {
            // A null package fails this test and falls through to the prefab path.
            if (assetPackage is IAssetPackage<Texture2D>)
            {
                return CreateRawImageLocationRepresentation(assetID,
                    contentID,
                    name,
                    bodyJson,
                    assetProperties,
                    assetPackage);
            }

            return CreateGraphicNovelLocationRepresentation(assetID,
                contentID,
                name,
                bodyJson,
                assetProperties,
                assetPackage);
        }

        private IAssetRepresentation
            CreateGraphicNovelLocationRepresentation(string assetID,
                string contentID,
                string name,
                JToken bodyJson,
                IEnumerable<IAssetProperty> assetProperties,
                IAssetPackage assetPackage)
        {
            // Packages without AssetBundle content, and a null package, are replaced by
            // NullAssetPackage so that the registry can be queried.
            var assetBundlePackage = assetPackage as IAssetPackage<AssetBundle> ??
                new NullAssetPackage<AssetBundle>();

            IAssetPackageContentLoader<GameObject> loader;

            // A loader registered for the content ID is preferred; otherwise an AssetBundle loader
            // is created for the ID.
            if (assetBundlePackage.ContentLoaderRegistry.HasLoader(contentID))
            {
                loader = assetPackage.ContentLoaderRegistry
                    .GetLoader<GameObject>(contentID);
            }
            else
            {
                loader = new AssetBundleContentLoader<GameObject>(assetBundlePackage,
                    contentID);
            }

            // The placeholder closure reads the placeholder asset when invoked and gives null if
            // it is not an IGraphicNovelLocation.
            return new PrefabAssetRepresentation<IGraphicNovelLocation>(
                assetID,
                name,
                assetProperties,
                loader,
                () => _placeholderAssetData.AssetObject as IGraphicNovelLocation
            );
        }

        private IAssetRepresentation
            CreateRawImageLocationRepresentation(string assetID,
                string contentID,
                string name,
                JToken bodyJson,
                IEnumerable<IAssetProperty> assetProperties,
                IAssetPackage assetPackage)
        {
            // Only the package is passed to the raw image loader; the content ID and body JSON are
            // not used on this path.
            var loader =
                new RawImageAssetPackageContentLoader(
                    assetPackage as IAssetPackage<Texture2D>);

            return new RawImageLocationRepresentation(assetID,
                name,
                assetProperties,
                loader);
        }
    }
}
