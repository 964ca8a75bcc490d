/*
 * Builds an audio package from package JSON. The audio file extension is read from the first
 * content entry's resolveInformation "type" and stored in the metadata. A cached downloader is
 * built from that metadata, and the extension is mapped to a Unity AudioType for the
 * AudioClipLoader. When the extension cannot be found, an exception is thrown, so no package is
 * created.
 */
using System;
using System.Linq;
using UnityEngine;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.IO
{
    public class AudioAssetPackageJsonDeserializer : BaseAssetPackageJsonDeserializer
    {
        IAssetPackageCacheReader _cacheReader;
        IAssetPackageCacheWriter _cacheWriter;

        public AudioAssetPackageJsonDeserializer(IJsonDeserializer<IUrlResolver> urlResolverDeserializer,
                                                 IAssetPackageCacheReader cacheReader,
                                                 IAssetPackageCacheWriter cacheWriter)
            : base(urlResolverDeserializer)
        {
            _cacheReader = cacheReader;
            _cacheWriter = cacheWriter;
        }

        protected override IAssetPackage CreateAssetPackage(
            string assetPackageID, string type, Timestamp timestamp, IUrlResolver urlResolver, JToken assetPackageJson)
        {
            AssetPackageMetadata metadata = new AssetPackageMetadata {
                ID = assetPackageID,
                Type = type,
                FileExtension = GetFileExtensionStringFromJson(assetPackageJson),
                Timestamp = timestamp,
            };
            CachedAssetPackageDownloader downloader = new CachedAssetPackageDownloader(
                metadata, urlResolver, _cacheReader, _cacheWriter);
            AudioClipLoader loader = new AudioClipLoader(GetAudioTypeFromString(metadata.FileExtension), downloader);

            return new AudioAssetPackage(assetPackageID, loader);
        }

        string GetFileExtensionStringFromJson(JToken json)
        {
            JArray contentArray = json.Value<JArray>("content");
            // Either key is accepted; "contents" is read only when "content" is missing or empty.
            if (contentArray == null || contentArray?.Count == 0)
            {
                contentArray = json.Value<JArray>("contents");
            }
            if (contentArray == null || contentArray?.Count == 0)
            {
                // Throwing here differs from the base class, which returns null for a missing id,
                // type or platform entry.
                throw new Exception(GetType().Name + ": no content metadata = " + json.ToString());
            }

            // Only the first entry is read, so a single audio type is used for the whole package.
            JToken resolveInformationJson = contentArray.First().Value<JToken>("resolveInformation");
            if (resolveInformationJson == null)
            {
                throw new Exception(GetType().Name + ": resolveInformation is null = " + json.ToString());
            }

            string value = resolveInformationJson?.Value<string>("type");
            // A whitespace-only type counts as missing.
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new Exception(GetType().Name + ": string is empty with json = " + json.ToString());
            }
            return value;
        }

        AudioType GetAudioTypeFromString(string value)
        {
            AudioType audioType;
            // Matching is exact and case-sensitive: "wav" maps to WAV and "mp3" to MPEG, while
            // "WAV" or "ogg" fall to UNKNOWN. That case is logged, but the loader is still built
            // with UNKNOWN.
            switch (value)
            {
                case "wav":
                    audioType = AudioType.WAV;
                    break;
                case "mp3":
                    audioType = AudioType.MPEG;
                    break;
                default:
                    audioType = AudioType.UNKNOWN;
                    Debug.LogErrorFormat("{0}: Audio format is invalid for string {1}", GetType().Name, value);
                    break;
            }
            return audioType;
        }
    }
}
