/*
 * Turns a project JSON document into episode metadata entries for the debug console. A document
 * with an exportTargets array yields one entry per export target, and each display name combines
 * the project name, an optional book name and the target name. Any other document yields a single
 * entry whose download URL is built from the constructor's base URL and the project id. Every
 * entry is stamped with the current UTC time.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.GraphicNovelClient.DebugConsole
{
	public class GraphicNovelEpisodeMetadataDeserializer : IJsonDeserializer<IEnumerable<EpisodeMetadata>>
	{
		private readonly string _targetUrl;


		public GraphicNovelEpisodeMetadataDeserializer(string targetUrl)
		{
			_targetUrl = targetUrl;
		}


		public IEnumerable<EpisodeMetadata> FromJson(JToken json)
		{
			if (json.Value<JArray>("exportTargets") != null)
			{
				return FromExportTargets(json);
			}
			else
			{
				return FromOldProjectStructure(json);
			}
		}


		private IEnumerable<EpisodeMetadata> FromOldProjectStructure(JToken json)
		{
			List<EpisodeMetadata> results = new List<EpisodeMetadata>();

			string id = json.Value<string>("_id");
			string name = json.Value<string>("name");
			// Example: base B and id abc give B/export/abc/episodeZip.
			string url = _targetUrl + "/export/" + id + "/episodeZip";
			string formatVersion = json.Value<string>("formatVersion");
			results.Add(new EpisodeMetadata(id, name, Timestamp.UtcNow, formatVersion, null, url));

			return results;
		}


		private static IEnumerable<EpisodeMetadata> FromExportTargets(JToken json)
		{
			string projectName = json.Value<string>("name");
			List<EpisodeMetadata> results = new List<EpisodeMetadata>();
			JArray exportTargets = json.Value<JArray>("exportTargets");

			if (exportTargets != null)
			{
				foreach (JToken exportTarget in exportTargets)
				{
					string id = exportTarget.Value<string>("_id");
					string name = exportTarget.Value<string>("name");
					string url = exportTarget.Value<string>("exportUrl");
					// formatVersion is read from the project, not the target, so all entries share
					// it.
					string formatVersion = json.Value<string>("formatVersion");
					var body = exportTarget.Value<JToken>("body");
					var book = body.Value<JToken>("book");
					if(book != null && book.HasValues)
                    {
						var bookName = book.Value<string>("name");
						if (!string.IsNullOrEmpty(bookName))
						{
							// Example: project "P", book "Tales" and target "Ep1" give the display
							// name "P:\n[Tales] Ep1".
							name = "[" + bookName + "] " + name;
						}
                    }

					results.Add(new EpisodeMetadata(id, projectName + ":\n" + name, Timestamp.UtcNow, formatVersion, null, url));
				}
			}
			return results;
		}
	}
}
