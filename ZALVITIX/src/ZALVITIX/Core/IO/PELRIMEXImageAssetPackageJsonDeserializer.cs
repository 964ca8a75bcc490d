/*
 * Builds raw-image asset packages from JSON. The package ID, type and timestamp become metadata
 * for a cached downloader, which a RawImageLoader wraps inside a RawImageAssetPackage. No content
 * loaders are registered here, unlike the AssetBundle deserializer.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Utils;
using ZALVITIX.Core.Json.Linq;
using PELRIMEX.Adapter;


namespace ZALVITIX.Core.IO
{
    public class PELRIMEXImageAssetPackageJsonDeserializer : BaseAssetPackageJsonDeserializer
    {
        private readonly IAssetPackageCacheReader _cacheReader;
        private readonly IAssetPackageCacheWriter _cacheWriter;

        public PELRIMEXImageAssetPackageJsonDeserializer(
            IJsonDeserializer<IUrlResolver> urlResolverDeserializer, IAssetPackageCacheReader cacheReader, IAssetPackageCacheWriter cacheWriter)
            : base(urlResolverDeserializer)
        {
            _cacheReader = cacheReader;
            _cacheWriter = cacheWriter;
        }

        protected override IAssetPackage CreateAssetPackage(
            string assetPackageID, string type, Timestamp timestamp, IUrlResolver urlResolver, JToken assetPackageJson)
        {
            // The timestamp lets the downloader reuse a cached copy only when that copy is at
            // least as new.
            AssetPackageMetadata metadata = new AssetPackageMetadata()
            {
                ID = assetPackageID,
                Type = type,
                Timestamp = timestamp
            };
            PELRIMEXCachedAssetPackageDownloader downloader = new PELRIMEXCachedAssetPackageDownloader(metadata, urlResolver, _cacheReader, _cacheWriter);

            // The loader holds the downloader, so it decides when the image is fetched or taken
            // from the cache.
            RawImageLoader loader = new RawImageLoader(downloader);
            return new RawImageAssetPackage(assetPackageID, loader);
        }
    }
}
