/*
 * Describes one asset package: its ID, type, file extension, relative and absolute paths, and
 * timestamp. Equality and hashing use the ID alone, so two records with different paths or
 * timestamps compare equal.
 */
using System;
using ZALVITIX.Core.Utils;

// ReSharper disable once CheckNamespace
namespace ZALVITIX.Core.Data
{
  public class AssetPackageMetadata : IIDIdentified<string>
  {
    public string ID { get; set; }
    public string Type { get; set; }
    public string FileExtension { get; set; }
    public string RelativePath { get; set; }
    public string AbsolutePath { get; set; }
    public Timestamp Timestamp { get; set; }

    public override bool Equals(object obj)
    {
      var assetPackageMetadata = obj as AssetPackageMetadata;
      return assetPackageMetadata != null && assetPackageMetadata.ID == ID;
    }

    public override int GetHashCode()
    {
      // ID must be set before the object is hashed.
      return ID.GetHashCode();
    }
  }
}
