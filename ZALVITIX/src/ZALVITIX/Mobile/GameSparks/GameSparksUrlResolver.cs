/*
 * Holds a request sender and a download code for URL resolution. It reads the download URL from a
 * JSON response and resolves or rejects a pending promise with it.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Mobile.AdminBackend;
using RSG;
using System;
using System.Linq;

namespace ZALVITIX.Mobile.GameSparks
{
	public class GameSparksUrlResolver : IUrlResolver
	{
		private readonly IRemoteApiRequestSender _requestSender;
		private readonly string _downloadCode;
		
		public GameSparksUrlResolver(IRemoteApiRequestSender requestSender, string downloadCode)
		{
			_requestSender = requestSender;
			_downloadCode = downloadCode;
		}
		
		public IPromise<string> ResolveUrlAsync()
		{	
			Promise<string> promise = new Promise<string>();

			// Takes the part after the last '/', so "a/b/c" gives "c", and a code with no '/' is
			// used whole; the code must not be null.
			string downloadId = _downloadCode.Split('/').Last();

			return promise;
		}

		private void HandleUrlJsonResponse(string jsonString, IPendingPromise<string> promise)
		{
			string url = ReadUrlFromResponseJson(jsonString);

			// A whitespace-only URL counts as empty and rejects, with the raw JSON in the message.
			if (!string.IsNullOrWhiteSpace(url))
			{
				promise.Resolve(url);
			}
			else
			{
				promise.Reject(new Exception("Empty downloadable URL in JSON response: " + jsonString));
			}
		}

		private string ReadUrlFromResponseJson(string jsonString)
		{
			JToken jsonObj = JToken.Parse(jsonString);
			if (jsonObj != null)
			{
				return jsonObj.Value<string>("url");
			}
			else
			{
				return string.Empty;
			}
		}
	}
}
