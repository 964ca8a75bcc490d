/*
 * Shared steps for package deserializers. FromJson reads "id" and "type", picks the current
 * platform's entry from "platformsInfo", reads that entry's timestamp and builds a URL resolver
 * from it. It then passes the full JSON to the subclass's CreateAssetPackage. A missing id, type
 * or platform entry returns null instead of throwing, so callers must handle null.
 */
using UnityEngine;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.IO
{
    public abstract class BaseAssetPackageJsonDeserializer : IJsonDeserializer<IAssetPackage>
    {
        IJsonDeserializer<IUrlResolver> _urlResolverDeserializer;

        protected BaseAssetPackageJsonDeserializer(IJsonDeserializer<IUrlResolver> urlResolverDeserializer)
        {
            _urlResolverDeserializer = urlResolverDeserializer;
        }

        public IAssetPackage FromJson(JToken json)
        {
            string id = json.Value<string>("id");
            if (id == null) return null;
            string type = json.Value<string>("type");
            if (type == null) return null;

            JToken platformJson = ReadPlatformUrlJson(json);
            if (platformJson == null)
            {
                Debug.LogErrorFormat("Asset package {0} has no download URL for current platform {1}.",
                                     id, TargetPlatform.GetName(Application.platform));
                return null;
            }
            Timestamp timestamp = ReadTimestampFromPlatformUrlJson(platformJson);
            IUrlResolver urlResolver = _urlResolverDeserializer.FromJson(platformJson);

            return CreateAssetPackage(id, type, timestamp, urlResolver, json);
        }

        JToken ReadPlatformUrlJson(JToken json)
        {
            JObject platformsInfoJson = json.Value<JObject>("platformsInfo");
            // The entry keyed by the current platform's name wins. "default" is used only when
            // that key holds no object.
            return platformsInfoJson.Value<JObject>(TargetPlatform.GetName(Application.platform))
                ?? platformsInfoJson.Value<JObject>("default");
        }

        Timestamp ReadTimestampFromPlatformUrlJson(JToken platformJson)
        {
            string timestampString = platformJson.Value<string>("timestamp");
            // The timestamp comes from the chosen platform entry, not from the package's top
            // level, so each platform can have its own.
            return Timestamp.FromRoundtripTimeString(timestampString);
        }

        protected abstract IAssetPackage CreateAssetPackage(
            string assetPackageID, string type, Timestamp timestamp, IUrlResolver urlResolver, JToken assetPackageJson);
    }
}
