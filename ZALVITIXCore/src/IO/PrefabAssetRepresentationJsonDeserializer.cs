/*
 * Builds a PrefabAssetRepresentation<T> with a GameObject loader. A loader already registered
 * under contentID is reused; otherwise a new one is created over the package. The placeholder
 * comes from a delegate cast to T.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class PrefabAssetRepresentationJsonDeserializer<T> : BaseAssetRepresentationJsonDeserializer where T : class, IAssetInstance
    {
        PlaceholderAssetData _placeholderAssetData;

        public PrefabAssetRepresentationJsonDeserializer(PlaceholderAssetData placeholderAssetData,
                                                         IJsonDeserializer<IAssetProperty> assetPropertyDeserializer,
                                                         AssetPackageRepository assetPackageRepository)
            : base(assetPropertyDeserializer, assetPackageRepository)
        {
            _placeholderAssetData = placeholderAssetData;
        }

        protected override IAssetRepresentation CreateAssetRepresentation(
           string assetID, string contentID, string name, JToken bodyJson, IEnumerable<IAssetProperty> assetProperties, IAssetPackage assetPackage = null)
        {
            // A null package or one that is not an asset bundle package is replaced by a
            // NullAssetPackage, so the registry check below always has an object to call.
            IAssetPackage<UnityEngine.AssetBundle> assetBundleAssetPackage = assetPackage
                as IAssetPackage<UnityEngine.AssetBundle> ?? new NullAssetPackage<UnityEngine.AssetBundle>();
            IAssetPackageContentLoader<UnityEngine.GameObject> prefabLoader;
            if (assetBundleAssetPackage.ContentLoaderRegistry.HasLoader(contentID))
            {
                prefabLoader = assetPackage.ContentLoaderRegistry
                    .GetLoader<UnityEngine.GameObject>(contentID);
            }
            else
            {
                // This new loader is not registered, so each representation whose contentID has no
                // registered loader gets its own loader.
                prefabLoader = new AssetBundleContentLoader<UnityEngine.GameObject>(
                    assetBundleAssetPackage, contentID);
            }

            // The lambda reads the placeholder when called and gives null if AssetObject is not a
            // T.
            return new PrefabAssetRepresentation<T>(assetID, name, assetProperties, prefabLoader, () => _placeholderAssetData.AssetObject as T);
        }
    }
}
