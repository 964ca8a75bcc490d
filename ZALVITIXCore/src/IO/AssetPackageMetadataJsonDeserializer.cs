/*
 * Reads one asset package entry from JSON into AssetPackageMetadata: id, type, the stored relative
 * path, and a timestamp parsed from a round-trip time string. It also builds an absolute path by
 * joining that path to the root given at construction.
 */
using System.IO;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.IO {
    public class AssetPackageMetadataJsonDeserializer : IJsonDeserializer<AssetPackageMetadata> {
        private readonly string _rootPath;

        public AssetPackageMetadataJsonDeserializer(string rootPath) {
            _rootPath = rootPath;
        }

        public AssetPackageMetadata FromJson(JToken json) {
            var path = json.Value<string>(Keys.Json.AssetPackageMetadataJsonKeys.Path);

            // Path.Combine joins root and path, so root "/data" and path "pkg/a.bundle" give
            // "/data/pkg/a.bundle". A stored path that is already rooted comes back as it is, and
            // a null path throws.
            return new AssetPackageMetadata {
                ID = json.Value<string>(Keys.Json.AssetPackageMetadataJsonKeys.ID),
                Type = json.Value<string>(Keys.Json.AssetPackageMetadataJsonKeys.Type),
                RelativePath = path,
                AbsolutePath = Path.Combine(_rootPath, path),
                Timestamp = ReadTimestampFromJson(json),
            };
        }

        private Timestamp ReadTimestampFromJson(JToken json) {
            var timestampString = json.Value<string>(Keys.Json.AssetPackageMetadataJsonKeys.Timestamp);

            return Timestamp.FromRoundtripTimeString(timestampString);
        }
    }
}
