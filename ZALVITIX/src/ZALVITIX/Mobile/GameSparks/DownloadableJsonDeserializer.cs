/*
 * Rebuilds registry entries from JSON by the "type" field. "episode" yields a
 * download-code-to-episode mapping, and "image" yields an image entry whose absolute path is
 * recomputed under the root given to the constructor.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using System.IO;
using UnityEngine;

namespace ZALVITIX.Mobile.GameSparks
{
	public class DownloadableJsonDeserializer : IJsonDeserializer<IDownloadableMetadata>
	{
		private readonly string _rootPath;

		public DownloadableJsonDeserializer(string rootPath)
		{
			_rootPath = rootPath;
		}
		
		public IDownloadableMetadata FromJson(JToken json)
		{
			var type = json.Value<string>("type");

			switch (type)
			{
				case "episode": return CreateEpisodeDownloadableMetadata(json);
				case "image":	return CreateImageDownloadableMetadata(json);
			}
			
			// Any other type, including a missing one, is logged and returns null rather than
			// throwing.
			Debug.LogError($"Invalid JSON type in {GetType()}: {type}");
			return null;
		}
		
		private IDownloadableMetadata CreateEpisodeDownloadableMetadata(JToken json)
		{
			return new EpisodeDownloadableMetadata
			{
				ID = json.Value<string>("id"),
				EpisodeID = json.Value<string>("episodeId")
			};
		}

		private IDownloadableMetadata CreateImageDownloadableMetadata(JToken json)
		{
			// Only the relative path is read; for root "/data" and path "dl/img/abc" the absolute
			// path becomes "/data/dl/img/abc".
			string relativePath = json.Value<string>("path");
			
			return new ImageDownloadableMetadata
			{
				ID = json.Value<string>("id"),
				RelativePath = relativePath,
				AbsolutePath = Path.Combine(_rootPath, relativePath)
			};
		}
	}
}
