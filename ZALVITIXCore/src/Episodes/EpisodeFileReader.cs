/*
 * Reads an episode and its asset data from a JSON config file and the files that config names.
 * Every path, the config's own included, is resolved against the URL given to InitWithUrl and read
 * through ReadFileAtPath. Each public Read method reads and parses the config again, rejects it
 * unless its format version is compatible, then follows one path key. ReadEpisode also loads the
 * optional localized XML texts into a LocalizationController. The episode, asset and asset package
 * deserializers are set through properties and must be assigned before the matching Read call,
 * which otherwise throws.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.IO;
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Utils;
using System.Xml;

namespace ZALVITIX.Core.Episodes
{
    /// <summary>
    /// Includes functionality to read episodes from JSON config files.
    /// </summary>
    public class EpisodeFileReader 
    {
        /// <summary>
        /// Gets or sets the deserializer to use for the episodes
        /// </summary>
        /// <value>The json deserializer.</value>
        public IEpisodeJsonDeserializer EpisodeJsonDeserializer { get; set; }

        /// <summary>
        /// Turns each element of the assets array into an asset; ReadAssets throws if this is not
        /// set.
        /// </summary>
        public IJsonDeserializer<IAssetRepresentation> AssetJsonDeserializer { get; set; }

        /// <summary>
        /// Turns each element of the asset packages array into a package; ReadAssetPackages throws
        /// if this is not set.
        /// </summary>
        public IJsonDeserializer<IAssetPackage> AssetPackageJsonDeserializer { get; set; }

        /// <summary>
        /// Base URL that every file path is resolved against; only InitWithUrl sets it, so call
        /// that before any Read method.
        /// </summary>
        private string _episodeUrl;
        /// <summary>
        /// Config file path, resolved against _episodeUrl like the paths it contains.
        /// </summary>
        private readonly string _episodeConfigFileName;
        private readonly GamebookCallbacks _callbacks;
        private readonly IBaseContainer<IAssetPackage> _assetPackageRegistry;
        /// <summary>
        /// Passed to each LocalizationController that ReadEpisode builds.
        /// </summary>
        private ILanguageSettingsController _languageSettingsController;

        /// <summary>
        /// Default constructor, instantiates a new EpisodeFileReader object with the specified file name.
        /// </summary>
        /// <param name="episodeConfigFileName">The filename of the file that defines the episode.</param>
        /// <param name="callbacks">The callbacks for gamebook actions.</param>
        /// <param name="languageSettingsController">The controller that provides the language settings.</param>
        public EpisodeFileReader(string episodeConfigFileName, GamebookCallbacks callbacks, ILanguageSettingsController languageSettingsController)
        {
            _episodeConfigFileName = episodeConfigFileName;
            _callbacks = callbacks;
            _languageSettingsController = languageSettingsController;
        }

        /// <summary>
        /// Initializes the file reader with the url where the episode file is definied.
        /// </summary>
        /// <param name="url">The url to the episode, this includes the filename of the episode file.</param>
        public void InitWithUrl(string url)
        {
            _episodeUrl = url;
        }

         /// <summary>
        /// Reads the episode from the file provided to the constructor.
        /// </summary>
        /// <returns>The episode instantiated from the file.</returns>
        public IEpisode ReadEpisode()
        {
            // Checked before any file is read, so a missing deserializer fails without reading
            // anything.
            if (EpisodeJsonDeserializer == null)
            {
                throw new Exception(string.Concat("EpisodeJsonDeserializer is null in ", GetType(), ".ReadEpisode"));
            }

            var episodeConfigJson = ReadEpisodeConfigJson();

            // The camelCase key is tried first, and the hyphenated key is read only when that
            // yields null. If both are missing, the null version fails Version.TryParse, counts as
            // TooOld and throws below.
            string decodedVersion = episodeConfigJson.Value<string>("formatVersion") ?? episodeConfigJson.Value<string>("format-version");

            if (!EpisodeVersions.IsVersionCompatible(decodedVersion))
            {
                throw new InvalidEpisodeFormatVersionException(decodedVersion);
            }
            

            // Resolved by ReadFileAtPath against the URL from InitWithUrl, the same way as the
            // config file.
            string episodePath = episodeConfigJson.Value<string>("episodePath");

            string json = ReadFileAtPath(episodePath);

            var episodeJson = JToken.Parse(json);

            // Optional array. When the key is absent, the localization controller gets an empty
            // document list. Otherwise the documents are loaded in array order.
            var localizedEpisodeTextPaths = episodeConfigJson.Value<JArray>("localizedEpisodeTextPaths");
            var localizedEpisodeTextDocuments = new List<XmlDocument>();
            if (localizedEpisodeTextPaths != null)
            {
                foreach (var textPath in localizedEpisodeTextPaths)
                {
                    string path = textPath.Value<string>();
                    string fileText = ReadFileAtPath(path);

                    var document = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities
                    // referenced by the text files.
                    document.XmlResolver = null;
                    document.LoadXml(fileText);
                    localizedEpisodeTextDocuments.Add(document);
                }
            }

            // A new controller is built on each call, combining the current language settings with
            // every loaded text document.
            var localizationController =
                new LocalizationController(_languageSettingsController, localizedEpisodeTextDocuments);

            // The deserializer builds the whole episode from the parsed episode JSON, the gamebook
            // callbacks and the localization controller.
            return EpisodeJsonDeserializer.CreateEpisode(episodeJson, _callbacks, localizationController);
        }

        /// <summary>
        /// Reads the config again and checks its version, then deserializes each element of the
        /// JSON array at assetPackagesPath into a package, keeping array order.
        /// </summary>
        public IEnumerable<IAssetPackage> ReadAssetPackages()
        {
            if (AssetPackageJsonDeserializer == null)
            {
                throw new Exception("Null asset package JSON deserializer in " + GetType() + ".ReadAssetPackages");
            }

            var episodeConfigJson = ReadEpisodeConfigJson();

            string decodedVersion = episodeConfigJson.Value<string>("formatVersion") ?? episodeConfigJson.Value<string>("format-version");

            if (!EpisodeVersions.IsVersionCompatible(decodedVersion))
            {
                throw new InvalidEpisodeFormatVersionException(decodedVersion);
            }
            
            string assetPackagesPath = episodeConfigJson.Value<string>("assetPackagesPath");

            string packagesJsonString = ReadFileAtPath(assetPackagesPath);

            // The file must hold a top-level JSON array, and each element goes to the deserializer
            // separately.
            var assetPackagesJson = JArray.Parse(packagesJsonString);

            var assetPackages = new List<IAssetPackage>(assetPackagesJson.Count);

            foreach (var assetPackageJson in assetPackagesJson)
            {
                var assetPackage = AssetPackageJsonDeserializer.FromJson(assetPackageJson);
                assetPackages.Add(assetPackage);
            }

            return assetPackages;
        }

        /// <summary>
        /// Same steps as ReadAssetPackages, but for the array at assetsPath and the asset
        /// deserializer.
        /// </summary>
        public IEnumerable<IAssetRepresentation> ReadAssets()
        {
            if (AssetJsonDeserializer == null)
            {
                throw new Exception("Null asset JSON deserializer in " + GetType() + ".ReadAssets");
            }

            var episodeConfigJson = ReadEpisodeConfigJson();

            string decodedVersion = episodeConfigJson.Value<string>("formatVersion") ?? episodeConfigJson.Value<string>("format-version");

            if (!EpisodeVersions.IsVersionCompatible(decodedVersion))
            {
                throw new InvalidEpisodeFormatVersionException(decodedVersion);
            }
            
            string assetsPath = episodeConfigJson.Value<string>("assetsPath");

            string assetsJsonString = ReadFileAtPath(assetsPath);

            var assetsJson = JArray.Parse(assetsJsonString);

            var assets = new List<IAssetRepresentation>(assetsJson.Count);

            foreach (var assetJson in assetsJson)
            {
                var asset = AssetJsonDeserializer.FromJson(assetJson);
                assets.Add(asset);
            }

            return assets;
        }
                
        /// <summary>
        /// Called by each public Read method, so the config file is read and parsed again on every
        /// call.
        /// </summary>
        private JToken ReadEpisodeConfigJson()
        {
            string configJson = ReadFileAtPath(_episodeConfigFileName);
            return JToken.Parse(configJson);
        }

        private string ReadFileAtPath(string relativePath)
        {
            string absolutePath = GetAbsoluteUrlForPath(relativePath);
            return FileUtils.ReadAllText(absolutePath);
        }

        /// <summary>
        /// Leaves the joining of base URL and relative path to FileUtils.CleanFileUrl.
        /// </summary>
        private string GetAbsoluteUrlForPath(string relativePath)
        {
            return FileUtils.CleanFileUrl(_episodeUrl, relativePath);
        }    
    }
}
