/*
 * Writes episode metadata under type "episode-metadata". The identifier goes under "_id" and the
 * timestamp under "date", unlike the "id" and "timestamp" keys that the asset package metadata
 * serializer uses.
 */
using ZALVITIX.Core.Json.Linq;

using ZALVITIX.Core.Data;

namespace ZALVITIX.Core.IO
{
	public class EpisodeMetadataJsonSerializer : BaseJsonSerializer<EpisodeMetadata>
	{
		protected override string GetJsonType()
		{
			return "episode-metadata";
		}

		protected override void WriteJson(EpisodeMetadata instance, JObject json, IJsonWriter jsonWriter = null)
		{
			json.Add("_id", instance.ID);
			json.Add("name", instance.Name);
			json.Add("path", instance.Path);
			json.Add("date", instance.Timestamp.ToRoundtripTimeString());
			json.Add("formatVersion", instance.FormatVersion);
		}
	}
}
