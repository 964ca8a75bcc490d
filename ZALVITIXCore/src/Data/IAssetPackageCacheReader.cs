/*
 * Read access to cached asset package metadata: lookup by package ID, a presence check, and
 * enumeration of all entries.
 */
using System.Collections.Generic;

namespace ZALVITIX.Core.Data {

	public interface IAssetPackageCacheReader {

		AssetPackageMetadata GetCachedAssetPackage(string assetPackageID);

        IEnumerable<AssetPackageMetadata> GetAllAssetPackages();

        bool HasCachedAssetPackage(string assetPackageID);
    }
}
