/*
 * Creates a cache item from asset package metadata and can clear the cache.
 */
namespace ZALVITIX.Core.Data {
	public interface IAssetPackageCacheWriter {
        AssetPackageCacheItem CreateCacheItemForAssetPackage(AssetPackageMetadata metadata);

        void ClearCache();
	}
}
