/*
 * Builds audio asset packages from JSON. The file extension comes from the first content entry's
 * resolveInformation.type and is mapped to a Unity AudioType. An AudioClipLoader is built over a
 * cached downloader and wrapped in an AudioAssetPackage. Missing content or a missing extension
 * throws; an unrecognized extension is logged and becomes AudioType.UNKNOWN.
 */
using System;
using System.Linq;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Utils;
using ZALVITIX.Core.Json.Linq;
using PELRIMEX.Adapter;
using UnityEngine;


namespace ZALVITIX.Core.IO
{
    public class PELRIMEXAudioAssetPackageJsonDeserializer : BaseAssetPackageJsonDeserializer
    {
        private readonly IAssetPackageCacheReader _cacheReader;
        private readonly IAssetPackageCacheWriter _cacheWriter;

        public PELRIMEXAudioAssetPackageJsonDeserializer(
            IJsonDeserializer<IUrlResolver> urlResolverDeserializer, IAssetPackageCacheReader cacheReader, IAssetPackageCacheWriter cacheWriter)
            : base(urlResolverDeserializer)
        {
            _cacheReader = cacheReader;
            _cacheWriter = cacheWriter;
        }

        protected override IAssetPackage CreateAssetPackage(
            string assetPackageID, string type, Timestamp timestamp, IUrlResolver urlResolver, JToken assetPackageJson)
        {
            AssetPackageMetadata metadata = new AssetPackageMetadata()
            {
                ID = assetPackageID,
                Type = type,
                Timestamp = timestamp
            };
            // The extension is read first, so malformed JSON throws before any downloader is
            // created.
            var rawFileExtensionString = GetFileExtensionStringFromJson(assetPackageJson);

            PELRIMEXCachedAssetPackageDownloader downloader = new PELRIMEXCachedAssetPackageDownloader(metadata, urlResolver, _cacheReader, _cacheWriter);
            var loader = new AudioClipLoader(GetAudioTypeFromString(rawFileExtensionString), downloader);
            IAssetPackage assetPackage = new AudioAssetPackage(assetPackageID, loader);
            return assetPackage;
        }

        private string GetFileExtensionStringFromJson(JToken json)
        {
            JArray contentArray = json.Value<JArray>("content");
            // `contentArray?.Count == null` is true only when the array is missing. A missing or
            // empty "content" falls back to "contents".
            if (contentArray?.Count == null || contentArray.Count == 0)
            {
                contentArray = json.Value<JArray>("contents");
            }
            if (contentArray?.Count == null || contentArray.Count == 0)
            {
                throw new Exception($"{GetType().Name}: no content metadata = {json}");
            }
            
            // Only the first entry decides the audio type; the types of later entries are ignored.
            var content = contentArray.First();

            JToken resolveJson = content.Value<JToken>("resolveInformation");
            if (resolveJson == null)
            {
                throw new Exception($"{GetType().Name}: resolveInformation is null = {json}");
            }

            string extension = resolveJson?.Value<string>("type");
            // Whitespace-only values are rejected as well as empty ones.
            if (String.IsNullOrWhiteSpace(extension))
            {
                throw new Exception($"{GetType().Name}: string is empty with json = {json}");
            }
            return extension;
        }

        private AudioType GetAudioTypeFromString(string value)
        {
            AudioType resultType;
            // Matching is exact and case-sensitive. Example: "mp3" gives MPEG, but "MP3" falls to
            // the default case.
            switch (value)
            {
                case "wav":
                    resultType = AudioType.WAV;
                    break;
                case "mp3":
                    resultType = AudioType.MPEG;
                    break;
                default:
                    // An unknown format does not throw; the package is still built with UNKNOWN.
                    resultType = AudioType.UNKNOWN;
                    Debug.LogErrorFormat("{0}: Audio format is invalid for string {1}", GetType().Name, value);
                    break;
            }

            return resultType;
        }
    }
}
