/*
 * Builds, for an episode, a map from each asset ID to the asset-package IDs that asset needs. It
 * reads the episode config and the asset definition file it points to, resolving both paths
 * against the URL given to InitWithUrl, so that call must come before
 * GetAssetIDToAssetPackageIDMap. The first pass records each component's own package ID and,
 * separately, the other assets an asset points at through "asset-id" or "marker-id" inputs. The
 * second pass copies the package lists of those referenced assets onto the referencing asset. For
 * example, if asset A declares package p1 and asset B has an "asset-id" input with value A, B ends
 * up mapped to [p1].
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using ZALVITIX.Core;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace PELRIMEX.Adapter
{
    public class PELRIMEXEpisodeFileReader : EpisodeFileReader
    {
        /// <summary>
        /// Path of the episode config file, relative to _url.
        /// </summary>
        private readonly string _configFileName;
        /// <summary>
        /// Base location for every file read here; stays null until InitWithUrl runs.
        /// </summary>
        private string _url;

        public PELRIMEXEpisodeFileReader(string episodeConfigFileName, GamebookCallbacks callbacks, ILanguageSettingsController languageSettingsController)
            : base(episodeConfigFileName, callbacks, languageSettingsController)
        {
            _configFileName = episodeConfigFileName;
        }

        /// <summary>
        /// Keeps its own copy of the URL because ReadFileAtPath resolves paths against _url, not
        /// against the base class state.
        /// </summary>
        public void InitWithUrl(string url)
        {
            base.InitWithUrl(url);
            _url = url;
        }

        public Dictionary<string, List<string>> GetAssetIDToAssetPackageIDMap(PELRIMEXEpisode episode)
        {
            // Timing is used only for the elapsed-time log at the end.
            var sw = new Stopwatch();
            sw.Restart();
            JToken episodeConfigJson = ReadEpisodeConfigJson();
            string episodeFormatVersion = episodeConfigJson.Value<string>("formatVersion");
            // An incompatible "formatVersion" stops the build with
            // InvalidEpisodeFormatVersionException before the assets file is read.
            if (!EpisodeVersions.IsVersionCompatible(episodeFormatVersion))
            {
                throw new InvalidEpisodeFormatVersionException(episodeFormatVersion);
            }
            // The assets file path comes from the config and is resolved against the same base
            // URL.
            string assetDefinitionRelativePath = episodeConfigJson.Value<string>("assetsPath");
            string rawEpisodeAssetsText = ReadFileAtPath(assetDefinitionRelativePath);
            JArray assetsJson = JArray.Parse(rawEpisodeAssetsText);
            Dictionary<string, List<string>> assetIDToAssetPackageIDMap = new Dictionary<string, List<string>>();
            // Maps an asset ID to the asset IDs it references; these are resolved only after every
            // direct package ID is known.
            Dictionary<string, List<string>> pendingChangeMap = new Dictionary<string, List<string>>();
            foreach (JToken assetJson in assetsJson)
            {
                string assetID = assetJson.Value<string>("id");
                string assetName = assetJson.Value<string>("name");
                // Each asset entry is expected to carry a "components" array, and each component a
                // "body" with an "assetProperties" array.
                JArray moduleComponents = assetJson.Value<JArray>("components");
                foreach (JToken component in moduleComponents)
                {
                    JObject body = component.Value<JObject>("body");
                    var contentId = body.Value<string>("contentId");
                    var assetPackageID = body.Value<string>("assetPackageId");
                    // Null or empty package IDs are skipped. Duplicates from several components
                    // stay in the list unless a merge below deduplicates it.
                    if (!string.IsNullOrEmpty(assetPackageID))
                    {
                        if (!assetIDToAssetPackageIDMap.ContainsKey(assetID))
                        {
                            assetIDToAssetPackageIDMap[assetID] = new List<string>();
                        }
                        assetIDToAssetPackageIDMap[assetID].Add(assetPackageID);
                    }

                    JArray assetProperties = body.Value<JArray>("assetProperties");
                    foreach (var property in assetProperties)
                    {
                        JObject input = property.Value<JObject>("input");
                        if (input != null)
                        {
                            var inputType = input.Value<string>("type");
                            var inputValue = input.Value<string>("value");
                            // An "asset-id" input names another asset directly.
                            if (!string.IsNullOrEmpty(inputType) && inputType.Equals("asset-id")
                                && !string.IsNullOrEmpty(inputValue))
                            {
                                if (!pendingChangeMap.ContainsKey(assetID))
                                {
                                    pendingChangeMap[assetID] = new List<string>();
                                }
                                pendingChangeMap[assetID].Add(inputValue);
                            }

                            if (!string.IsNullOrEmpty(inputType) && inputType.Equals("marker-id")
                                && !string.IsNullOrEmpty(inputValue))
                            {
                                // A "marker-id" input is first turned into an asset ID by the
                                // episode.
                                var associatedAssetID = episode.GetAssetIDFromMarkerID(inputValue);
                                if (!pendingChangeMap.ContainsKey(assetID))
                                {
                                    pendingChangeMap[assetID] = new List<string>();
                                }
                                pendingChangeMap[assetID].Add(associatedAssetID);
                            }
                        }
                    }
                }
            }
            // Second pass: each reference adds the referenced asset's packages as they stand in
            // the map at that point.
            foreach (var assetID in pendingChangeMap.Keys)
            {
                var associatedAssetIDList = pendingChangeMap[assetID];
                foreach (var associatedAssetID in associatedAssetIDList)
                {
                    // A referenced asset with no package IDs is logged and skipped, so the
                    // referencing asset gets nothing from it.
                    if (assetIDToAssetPackageIDMap.ContainsKey(associatedAssetID))
                    {
                        var assetPackageIDList = assetIDToAssetPackageIDMap[associatedAssetID];
                        if (!assetIDToAssetPackageIDMap.ContainsKey(assetID))
                        {
                            assetIDToAssetPackageIDMap[assetID] = new List<string>();
                        }
                        assetIDToAssetPackageIDMap[assetID].AddRange(assetPackageIDList);
                        // Distinct keeps the first occurrence of each ID, so [p1, p2] merged with
                        // [p2, p3] becomes [p1, p2, p3].
                        assetIDToAssetPackageIDMap[assetID] = assetIDToAssetPackageIDMap[assetID].Distinct().ToList();
                    }
                    else
                    {
                        UnityEngine.Debug.LogFormat("Pending AssetID[{0}] not found.", associatedAssetID);
                    }
                }
            }
            sw.Stop();
            UnityEngine.Debug.LogFormat(">>> GetAssetIDToAssetPackageIDMap ElapseTime:{0} ms <<<", sw.ElapsedMilliseconds);

            // Assets with no direct or resolved package IDs have no key in the result.
            return assetIDToAssetPackageIDMap;
        }

        private JToken ReadEpisodeConfigJson()
        {
            var rawEpisodeConfigJson = ReadFileAtPath(_configFileName);
            var episodeConfigJson = JToken.Parse(rawEpisodeConfigJson);

            return episodeConfigJson;
        }

        private string ReadFileAtPath(string relativePath)
        {
            var absoluteUrl = GetAbsoluteUrlForPath(relativePath);
            var result = FileUtils.ReadAllText(absoluteUrl);

            return result;
        }

        /// <summary>
        /// Joins the base URL and the relative path through FileUtils.CleanFileUrl.
        /// </summary>
        private string GetAbsoluteUrlForPath(string relativePath)
        {
            return FileUtils.CleanFileUrl(_url, relativePath);
        }
    }
}
