/*
 * Writes registry entries to JSON in the shape the deserializer reads: type and id, plus episodeId
 * for episodes or the relative path for images.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Mobile.GameSparks
{
	public class DownloadableJsonSerializer : IJsonSerializer
	{
		public JToken ToJson(object instance, IJsonWriter jsonWriter = null)
		{
			var json = new JObject();

			if (instance is EpisodeDownloadableMetadata)
			{
				var episode = instance as EpisodeDownloadableMetadata;
				json.Add("type", "episode");
				json.Add("id", episode.ID);
				json.Add("episodeId", episode.EpisodeID);
			}
			else if (instance is ImageDownloadableMetadata)
			{
				var image = instance as ImageDownloadableMetadata;
				json.Add("type", "image");
				json.Add("id", image.ID);
				json.Add("path", image.RelativePath);
			}
			
			// Any other instance yields an empty object; an image's AbsolutePath is never written.
			return json;
		}
	}
}
