/*
 * Reads one episode metadata entry from JSON: id under the literal "_id" key, name, version and
 * relative path, plus a date parsed from a round-trip time string. It also builds a URL by passing
 * the path to the function given at construction.
 */
using System;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.IO {
    public class EpisodeMetadataJsonDeserializer : IJsonDeserializer<EpisodeMetadata> {
        private readonly Func<string, string> _relativePathToUrl;

        public EpisodeMetadataJsonDeserializer(Func<string, string> relativePathToUrl) {
            _relativePathToUrl = relativePathToUrl;
        }

        public EpisodeMetadata FromJson(JToken json) {
            var id = json.Value<string>("_id");
            var name = json.Value<string>(Keys.Json.EpisodeMetadata.Name);
            var version = json.Value<string>(Keys.Json.EpisodeMetadata.Version);
            var path = json.Value<string>(Keys.Json.EpisodeMetadata.Path);
            var dateString = json.Value<string>(Keys.Json.EpisodeMetadata.Date);
            var dateTime = Timestamp.FromRoundtripTimeString(dateString);
            string url = null;

            // The URL stays null when the path is null or empty or no converter was given.
            // Otherwise a path such as "ep1/episode.json" is passed to the converter as is.
            if (!string.IsNullOrEmpty(path) && _relativePathToUrl != null) {
                url = _relativePathToUrl.Invoke(path);
            }

            return new EpisodeMetadata(id, name, dateTime, version, path, url);
        }
    }
}
