/*
 * Chooses a URL resolver from a JSON entry's "type" field. For three of the types, "value" is used
 * as a plain URL. For "gamesparks-downloadable", "value" is a GameSparks download code resolved
 * through the request sender.
 */
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.GameSparks;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.IO
{
	public class UrlResolverJsonDeserializer : IJsonDeserializer<IUrlResolver>
	{
		private readonly IRemoteApiRequestSender _requestSender;

		public UrlResolverJsonDeserializer(IRemoteApiRequestSender requestSender)
		{
			_requestSender = requestSender;
		}
		
		public IUrlResolver FromJson(JToken json)
		{
			var value = json.Value<string>("value");
			switch (json.Value<string>("type"))
			{
				case "avg-server":
				case "absolute-url":
				case "s3-downloadable":
					return CreateDefaultUrlResolver(value);

				case "gamesparks-downloadable":
					return CreateGameSparksDownloadableUrlResolver(value);
					
				// An unknown or missing type is logged as an error and treated as a plain URL
				// instead of failing.
				default:
					var type = json.Value<string>("type");
					Debug.LogErrorFormat("Invalid JSON type in {0}: {1}", GetType(), type);
					return CreateDefaultUrlResolver(value);
			}
		}

		private IUrlResolver CreateDefaultUrlResolver(string url)
		{
			return new DefaultUrlResolver(url);
		}

		private IUrlResolver CreateGameSparksDownloadableUrlResolver(string downloadCode)
		{
			return new GameSparksUrlResolver(_requestSender, downloadCode);
		}
	}
}
