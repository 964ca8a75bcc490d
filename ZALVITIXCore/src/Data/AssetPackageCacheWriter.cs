/*
 * Maps asset package IDs to file locations under a configured root directory and records packages
 * in the shared registry. CreateCacheItemForAssetPackage builds cache metadata with computed paths
 * and returns an item for it. The registry entry is added only when that item's
 * ConfirmWriteToCache is called, so a write that is never confirmed leaves no record. ClearCache
 * deletes the file of every registered package and then empties the registry.
 */
using System;
using System.IO;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace ZALVITIX.Core.Data
{
  public class AssetPackageCacheWriter : IAssetPackageCacheWriter
  {
    [Serializable]
    public class Settings
    {
      public string RootPath;
      public string AssetPackageDirectoryName;
    }

    private readonly string _rootPath;
    private readonly string _assetPackageDirectoryName;
    private readonly IBaseContainer<AssetPackageMetadata> _assetPackageRegistry;

    public AssetPackageCacheWriter(Settings settings, IBaseContainer<AssetPackageMetadata> assetPackageRegistry)
    {
      // Only settings is checked; its two path strings are used as given.
      if (settings == null)
      {
        throw new ArgumentNullException("settings");
      }
      _rootPath = settings.RootPath;
      _assetPackageDirectoryName = settings.AssetPackageDirectoryName;
      _assetPackageRegistry = assetPackageRegistry;
      // The package directory is created at construction, so files written to an item's CachePath
      // go into a folder that already exists.
      CheckDirectory();
    }

    public AssetPackageCacheItem CreateCacheItemForAssetPackage(AssetPackageMetadata metadata)
    {
      // Builds a new metadata object instead of editing the argument, so the caller's paths stay
      // as they were. ID, type, extension and timestamp are copied across, and both paths are
      // computed here.
      var cacheMetadata = new AssetPackageMetadata()
      {
        ID = metadata.ID,
        FileExtension = metadata.FileExtension,
        RelativePath = GetRelativePath(metadata.ID, metadata.FileExtension),
        AbsolutePath = GetAbsolutePath(metadata.ID, metadata.FileExtension),
        Type = metadata.Type,
        Timestamp = metadata.Timestamp
      };

      var cacheItem = new AssetPackageCacheItem(cacheMetadata);
      // The handler captures cacheMetadata, so confirming adds exactly this object to the
      // registry. Confirming twice calls Add twice.
      cacheItem.WriteConfirmed += () => AddMetadata(cacheMetadata);
      return cacheItem;
    }

    public void ClearCache()
    {
      // Each path is recomputed from ID and extension with the current root and directory name,
      // not read from the stored AbsolutePath.
      foreach (var metadata in _assetPackageRegistry)
      {
        File.Delete(GetAbsolutePath(metadata.ID, metadata.FileExtension));
      }

      _assetPackageRegistry.Clear();
    }

    private string GetRelativePath(string assetPackageID, string fileExtension)
    {
      // Example: ID "abc" with extension "zip" gives "abc.zip", which becomes "packages/abc.zip"
      // for directory "packages". A blank or whitespace-only extension leaves just "abc".
      var fileName = string.IsNullOrWhiteSpace(fileExtension) ? assetPackageID : assetPackageID + "." + fileExtension;
      return Path.Combine(_assetPackageDirectoryName, fileName);
    }

    private string GetAbsolutePath(string assetPackageID, string fileExtension)
    {
      // With root "/data", the example above becomes "/data/packages/abc.zip".
      return Path.Combine(_rootPath, GetRelativePath(assetPackageID, fileExtension));
    }

    private void CheckDirectory()
    {
      var assetPackagePath = Path.Combine(_rootPath, _assetPackageDirectoryName);
      CreateDirectoryIfNecessary(assetPackagePath);
    }

    private void CreateDirectoryIfNecessary(string path)
    {
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
    }

    private void AddMetadata(AssetPackageMetadata metadata)
    {
      _assetPackageRegistry.Add(metadata);
    }
  }
}
