/*
 * Builds AssetBundle-backed asset packages from JSON. Each package gets a cached downloader
 * wrapped by an AssetBundleLoader and an AssetBundleAssetPackage. The package then receives one
 * content loader per entry in its "content" array. Image entries go through a shared loader per
 * image collection, keyed by collection name, plus a per-image loader keyed by content ID. Any
 * other entry gets a GameObject loader. A key that is already in the registry keeps its first
 * loader.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Utils;
using ZALVITIX.Core.Json.Linq;
using PELRIMEX.Adapter;
using UnityEngine;


namespace ZALVITIX.Core.IO
{
    public class PELRIMEXAssetBundleAssetPackageJsonDeserializer : BaseAssetPackageJsonDeserializer
    {
        private readonly IAssetPackageCacheReader _cacheReader;
        private readonly IAssetPackageCacheWriter _cacheWriter;

        public PELRIMEXAssetBundleAssetPackageJsonDeserializer(
            IJsonDeserializer<IUrlResolver> urlResolverDeserializer, IAssetPackageCacheReader cacheReader, IAssetPackageCacheWriter cacheWriter)
            : base(urlResolverDeserializer)
        {
            _cacheReader = cacheReader;
            _cacheWriter = cacheWriter;
        }

        protected override IAssetPackage CreateAssetPackage(
            string assetPackageID, string type, Timestamp timestamp, IUrlResolver urlResolver, JToken assetPackageJson)
        {
            AssetPackageMetadata metadata = new AssetPackageMetadata()
            {
                ID = assetPackageID,
                Type = type,
                Timestamp = timestamp
            };
            PELRIMEXCachedAssetPackageDownloader downloader = new PELRIMEXCachedAssetPackageDownloader(metadata, urlResolver, _cacheReader, _cacheWriter);
            
            AssetBundleLoader assetBundleLoader = new AssetBundleLoader(downloader);
            AssetBundleAssetPackage assetPackage = new AssetBundleAssetPackage(assetPackageID, assetBundleLoader);

            // Entries are handled in array order, so on a duplicate ID the earliest entry's loader
            // is kept.
            var assetContentsJson = assetPackageJson.Value<JArray>("content");
            foreach (JToken contentJson in assetContentsJson)
            {
                AddContentLoaderForContentJson(contentJson, assetPackage);
            }

            return assetPackage;
        }

        private void AddContentLoaderForContentJson(JToken contentJson, IAssetPackage<AssetBundle> assetPackage)
        {
            var loaderRegistry = assetPackage.ContentLoaderRegistry;

            string contentID = contentJson.Value<string>("id");
            string contentType = contentJson.Value<string>("type");
            
            // Only this exact type string is treated as an image.
            if (contentType == "image-representation")
            {
                AddImageContentLoader(contentJson, contentID, assetPackage);
                return;
            }
            
            if (loaderRegistry.HasLoader(contentID)) return;

            // Every other content type, known or not, is loaded from the bundle as a GameObject.
            IAssetPackageContentLoader<GameObject> loader = new AssetBundleContentLoader<GameObject>(assetPackage, contentID);
            loaderRegistry.RegisterLoader(contentID, loader);
        }

        private void AddImageContentLoader(
            JToken contentJson, string contentID, IAssetPackage<AssetBundle> assetPackage)
        {
            var loaderRegistry = assetPackage.ContentLoaderRegistry;
            if (loaderRegistry.HasLoader(contentID))
            {
                return;
            }
            
            JObject resolveJson = contentJson.Value<JObject>("resolveInformation");
            string collectionName = resolveJson.Value<string>("imageCollectionName");
            // The content ID still gets a loader, backed by an empty package, so lookups by this
            // ID find something; the error is logged instead of thrown.
            if (String.IsNullOrEmpty(collectionName))
            {
                Debug.LogErrorFormat("Empty {0} in {1}", "imageCollectionName", GetType());
                loaderRegistry.RegisterLoader<Sprite>(contentID, new RawImageAssetPackageContentLoader(new NullAssetPackage<Texture2D>()));
                return;
            }

            // We can't use `AddContentLoaderForContentJson()` because the image in the contentJson
            // is actually only a definition [collection name + image name] and still needs to be loaded.
            IAssetPackageContentLoader<ImageAssetCollection> loader;
            // Images share one collection loader. Example: images "a" and "b" in collection
            // "icons" register one loader under "icons", which both image loaders reuse.
            if (loaderRegistry.HasLoader(collectionName))
            {
                loader = loaderRegistry.GetLoader<ImageAssetCollection>(collectionName);
            }
            else
            {
                loader = new AssetBundleContentLoader<ImageAssetCollection>(assetPackage, collectionName);
                loaderRegistry.RegisterLoader(collectionName, loader);
            }

            // Collection names and content IDs share one registry. If collectionName equals
            // contentID, the collection loader registered above takes that key and no image loader
            // is added.
            if (!loaderRegistry.HasLoader(contentID))
            {
                IAssetPackageContentLoader<Sprite> imageLoader = new ImageAssetCollectionContentLoader(loader, contentID);
                loaderRegistry.RegisterLoader(contentID, imageLoader);
            }
        }
    }
}
