/*
 * Builds an asset bundle package from package JSON. The package gets metadata from the id, type
 * and timestamp, a cached downloader that uses the injected cache reader and writer, and an
 * AssetBundleLoader. Then each entry of "content" registers a loader in the package's content
 * loader registry. Image entries get sprite loaders that go through an image collection loader,
 * shared per collection name. Every other entry gets a GameObject loader. A content ID that is
 * already registered keeps its first loader.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.IO
{
    public class AssetBundleAssetPackageJsonDeserializer : BaseAssetPackageJsonDeserializer
    {
        IAssetPackageCacheReader _cacheReader;
        IAssetPackageCacheWriter _cacheWriter;

        public AssetBundleAssetPackageJsonDeserializer(IJsonDeserializer<IUrlResolver> urlResolverDeserializer,
                                                       IAssetPackageCacheReader cacheReader,
                                                       IAssetPackageCacheWriter cacheWriter)
            : base(urlResolverDeserializer)
        {
            _cacheReader = cacheReader;
            _cacheWriter = cacheWriter;
        }

        protected override IAssetPackage CreateAssetPackage(
            string assetPackageID, string type, Timestamp timestamp, IUrlResolver urlResolver, JToken assetPackageJson)
        {
            AssetPackageMetadata metadata = new AssetPackageMetadata {
                ID = assetPackageID,
                Type = type,
                Timestamp = timestamp,
            };
            CachedAssetPackageDownloader downloader = new CachedAssetPackageDownloader(
                metadata, urlResolver, _cacheReader, _cacheWriter);
            AssetBundleLoader loader = new AssetBundleLoader(downloader);

            AssetBundleAssetPackage package = new AssetBundleAssetPackage(assetPackageID, loader);

            // The "content" array is required; the loop runs over it with no null check.
            JArray contentArray = assetPackageJson.Value<JArray>("content");
            foreach (JToken contentJson in contentArray)
            {
                AddContentLoaderForContentJson(contentJson, package);
            }

            return package;
        }

        void AddContentLoaderForContentJson(JToken contentJson, IAssetPackage<UnityEngine.AssetBundle> assetPackage)
        {
            IAssetPackageContentLoaderRegistry loaderRegistry = assetPackage.ContentLoaderRegistry;
            string contentID = contentJson.Value<string>("id");
            string contentType = contentJson.Value<string>("type");
            // Only the exact type string "image-representation" takes the image path; every other
            // type, unknown ones included, gets a GameObject loader.
            if (contentType == "image-representation")
            {
                AddImageContentLoader(contentJson, contentID, assetPackage);
            }
            else if (!loaderRegistry.HasLoader(contentID))
            {
                loaderRegistry.RegisterLoader<UnityEngine.GameObject>(
                    contentID, new AssetBundleContentLoader<UnityEngine.GameObject>(assetPackage, contentID));
            }
        }

        void AddImageContentLoader(JToken contentJson, string contentID, IAssetPackage<UnityEngine.AssetBundle> assetPackage)
        {
            IAssetPackageContentLoaderRegistry loaderRegistry = assetPackage.ContentLoaderRegistry;

            // Returning early leaves an already registered ID untouched and creates no collection
            // loader for it.
            if (loaderRegistry.HasLoader(contentID)) return;

            JObject resolveInformationJson = contentJson.Value<JObject>("resolveInformation");
            string collectionID = resolveInformationJson.Value<string>("imageCollectionName");
            // A missing or empty collection name is logged, yet a sprite loader over a
            // NullAssetPackage is still registered, so a later lookup of this content ID still
            // finds a loader.
            if (string.IsNullOrEmpty(collectionID))
            {
                UnityEngine.Debug.LogErrorFormat("Empty {0} in {1}", "imageCollectionName", GetType());
                loaderRegistry.RegisterLoader<UnityEngine.Sprite>(contentID, new RawImageAssetPackageContentLoader(new NullAssetPackage<UnityEngine.Texture2D>()));
                return;
            }
            IAssetPackageContentLoader<ImageAssetCollection> collectionLoader;
            // Collection loaders live in the same registry under the collection name. For example,
            // images "a" and "b" in collection "icons" share one loader: "a" creates and registers
            // it, and "b" finds it here.
            if (loaderRegistry.HasLoader(collectionID))
            {
                collectionLoader = loaderRegistry.GetLoader<ImageAssetCollection>(collectionID);
            }
            else
            {
                collectionLoader = new AssetBundleContentLoader<ImageAssetCollection>(assetPackage, collectionID);
                loaderRegistry.RegisterLoader<ImageAssetCollection>(collectionID, collectionLoader);
            }

            // The second check matters when contentID equals collectionID: the collection loader
            // just registered under that name is kept, and no sprite loader is added.
            if (loaderRegistry.HasLoader(contentID)) return;

            loaderRegistry.RegisterLoader<UnityEngine.Sprite>(contentID, new ImageAssetCollectionContentLoader(collectionLoader, contentID));
        }
    }
}
