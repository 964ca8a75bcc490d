/*
 * Holds the metadata for one cached asset package and lets whoever writes its file announce
 * completion by raising WriteConfirmed.
 */
using System;
// ReSharper disable once CheckNamespace
namespace ZALVITIX.Core.Data
{
  public class AssetPackageCacheItem
  {
    public AssetPackageMetadata Metadata { get; private set; }
    public string CachePath { get { return Metadata.AbsolutePath; } }

    public event Action WriteConfirmed;

    public AssetPackageCacheItem(AssetPackageMetadata metadata)
    {
      Metadata = metadata;
    }

    /// <summary>
    /// Does nothing when no handler is attached, and each call raises the event again, so a second
    /// call repeats whatever the subscribers do.
    /// </summary>
    public void ConfirmWriteToCache()
    {
      if (WriteConfirmed != null)
      {
        WriteConfirmed();
      }
    }
  }
}
