/*
 * Presents several cache readers as one and prefers the newest copy when more than one child holds
 * the same package ID. Lookups walk the children in the order given to the constructor and compare
 * copies by their Timestamp.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace ZALVITIX.Core.Data
{
  public class CompositeAssetPackageCacheReader : IAssetPackageCacheReader
  {
    private readonly List<IAssetPackageCacheReader> _children;

    public CompositeAssetPackageCacheReader(params IAssetPackageCacheReader[] children)
    {
      _children = children.ToList();
    }

    public AssetPackageMetadata GetCachedAssetPackage(string assetPackageID)
    {
      // Stays null when no child has the ID. Example: if children A and B both hold "x" with
      // timestamps 5 and 9, B's copy is returned. With equal timestamps the earlier child wins,
      // because only a strictly newer copy replaces the current one.
      AssetPackageMetadata metadata = null;
      foreach (var child in _children)
      {
        if (child.HasCachedAssetPackage(assetPackageID))
        {
          var childMetadata = child.GetCachedAssetPackage(assetPackageID);
          if (metadata == null || childMetadata.Timestamp > metadata.Timestamp)
          {
            metadata = childMetadata;
          }
        }
      }
      return metadata;
    }

    public IEnumerable<AssetPackageMetadata> GetAllAssetPackages()
    {
      var allAssetPackages = new List<AssetPackageMetadata>();
      foreach (var child in _children)
      {
        var childAssetPackages = child.GetAllAssetPackages();
        foreach (var asset in childAssetPackages)
        {
          // Each asset needs a linear search, so merging time grows with the square of the total
          // count. A newer copy replaces the older one in the same position, so list order follows
          // first appearance.
          var existingAssetIdx = allAssetPackages.FindIndex(e => e.ID == asset.ID);
          if (existingAssetIdx < 0)
          {
            allAssetPackages.Add(asset);
          }
          else if (allAssetPackages[existingAssetIdx].Timestamp < asset.Timestamp)
          {
            allAssetPackages[existingAssetIdx] = asset;
          }
        }
      }
      return allAssetPackages;
    }

    public bool HasCachedAssetPackage(string assetPackageID)
    {
      // Stops at the first child that reports the ID and does not compare timestamps.
      foreach (var child in _children)
      {
        if (child.HasCachedAssetPackage(assetPackageID))
        {
          return true;
        }
      }

      return false;
    }
  }
}
