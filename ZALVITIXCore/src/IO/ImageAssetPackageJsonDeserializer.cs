/*
 * Builds a RawImageAssetPackage: the metadata holds the id, type and timestamp (no file
 * extension), a cached downloader uses the injected cache, and a RawImageLoader wraps it. The rest
 * of the package JSON is not read.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.IO
{
    public class ImageAssetPackageJsonDeserializer : BaseAssetPackageJsonDeserializer
    {
        IAssetPackageCacheReader _cacheReader;
        IAssetPackageCacheWriter _cacheWriter;

        public ImageAssetPackageJsonDeserializer(IJsonDeserializer<IUrlResolver> urlResolverDeserializer,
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
            RawImageLoader loader = new RawImageLoader(downloader);

            return new RawImageAssetPackage(assetPackageID, loader);
        }
    }
}
