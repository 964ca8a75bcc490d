/*
 * Answers cache lookups from a shared registry of asset package metadata, keyed by package ID.
 * Every lookup goes through HasCachedAssetPackage first, so a missing ID gives null or false and
 * never reaches the registry's Get.
 */
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace ZALVITIX.Core.Data
{
  public class AssetPackageCacheReader : IAssetPackageCacheReader
  {
    private readonly IBaseContainer<AssetPackageMetadata> _assetPackageRegistry;

    public AssetPackageCacheReader(IBaseContainer<AssetPackageMetadata> assetPackageRegistry)
    {
      _assetPackageRegistry = assetPackageRegistry;
    }

    public AssetPackageMetadata GetCachedAssetPackage(string assetPackageID)
    {
      // A missing ID is logged as an error and returns null. Callers that expect misses should use
      // TryGetCachedAssetPackage, which checks first and logs nothing.
      if (!HasCachedAssetPackage(assetPackageID))
      {
        Debug.LogError(string.Format("{0} does not have cached asset package for ID {1}", GetType(), assetPackageID));
        return null;
      }

      return _assetPackageRegistry.Get(assetPackageID);
    }

    public IEnumerable<AssetPackageMetadata> GetAllAssetPackages()
    {
      // Returns the registry itself rather than a copy, so the result reflects later changes to
      // the registry.
      return _assetPackageRegistry;
    }

    public bool HasCachedAssetPackage(string assetPackageID)
    {
      return _assetPackageRegistry.Contains(assetPackageID);
    }

    public bool TryGetCachedAssetPackage(string assetPackageID, out AssetPackageMetadata metadata)
    {
      if (!HasCachedAssetPackage(assetPackageID))
      {
        metadata = null;
        return false;
      }

      metadata = GetCachedAssetPackage(assetPackageID);
      return true;
    }
  }
}
