/*
 * Builds an episode from its JSON. The JSON is first checked against the episode schema; then the
 * episode is created with its node graph, staging and lazy settings lookup, and its containers are
 * filled in a fixed order. Nodes are read against episode.Modules, so modules must come before
 * them, and the adventure map reader runs last with the filled game state. The marker, feedback,
 * condition, component and module readers are supplied at construction, while the adventure map
 * reader is an optional property.
 */
using System;
using ZALVITIX.Core.AdventureMap;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Json.Schema;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Modules;
using ZALVITIX.Core.Nodes;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace ZALVITIX.Core.IO {
     public class EpisodeJsonDeserializer : IEpisodeJsonDeserializer {
        public IJsonDeserializer<IMarker> MarkerDeserializer { get; set; }
        public IJsonDeserializer<ICondition> ConditionDeserializer { get; set; }
        public IJsonDeserializer<IFeedback> FeedbackDeserializer { get; set; }
        public IJsonDeserializer<IModuleComponent> ComponentDeserializer { get; set; }
        public IJsonDeserializer<IModule, IAssetInstanceSource> ModuleDeserializer { get; set; }
        /// <summary>
        /// Not set by the constructor; while it is null, CreateEpisode leaves AdventureMapData
        /// unset.
        /// </summary>
        public IJsonDeserializer<IAdventureMapData, IGameState> AdventureMapDeserializer { get; set; }

        /// <summary>
        /// Schema that every episode passed to CreateEpisode is validated against.
        /// </summary>
        private readonly JsonSchema _epsiodeSchema;
        private readonly AssetManager _assetManager;
        /// <summary>
        /// Optional; it may be null and is passed unchanged to node reading.
        /// </summary>
        private ITransitionEffectSource _transitionEffectSource;

        public EpisodeJsonDeserializer(
            JsonSchema episodeSchema,
            AssetManager assetManager,
            IJsonDeserializer<IModule, IAssetInstanceSource> moduleDeserializer,
            IJsonDeserializer<IModuleComponent> componentDeserializer,
            IJsonDeserializer<IMarker> markerDeserializer,
            IJsonDeserializer<IFeedback> feedbackDeserializer,
            IJsonDeserializer<ICondition> conditionDeserializer,
            ITransitionEffectSource transitionEffectSource = null) {
            _epsiodeSchema = episodeSchema;
            _assetManager = assetManager;
            _transitionEffectSource = transitionEffectSource;

            ModuleDeserializer = moduleDeserializer;
            ComponentDeserializer = componentDeserializer;
            MarkerDeserializer = markerDeserializer;
            FeedbackDeserializer = feedbackDeserializer;
            ConditionDeserializer = conditionDeserializer;
        }

        /// <summary>
        /// Creates the episode and populate it with all metadata and loaded game
        /// content defined in the passed JSON string.
        /// </summary>
        /// <returns>The episode instance or <code>null</code> on error.</returns>
        /// <param name="episodeJson">The episode JSON to parse.</param>
        /// <param name="callbacks">The callbacks instance to fill into the episode.</param>
        /// <param name="localizedTextSource">contains all the information to determine localized texts of the episode game</param>
        public IEpisode CreateEpisode(JToken episodeJson, GamebookCallbacks callbacks, ILocalizedTextSource localizedTextSource) {
            bool isValid = IsEpisodeJsonValid(episodeJson, _epsiodeSchema);

            if (!isValid) {
                Debug.LogError("Episode JSON does not validate against supplied schema.");
                return null;
            }

            // Creates the episode with its id, title, language, node graph, staging and settings
            // lookup; the steps below fill its containers.
            var episode = CreateInitialEpisodeInstance(episodeJson, callbacks, localizedTextSource);

            // Order matters: modules must be added before nodes, which read episode.Modules, and
            // the adventure map receives the game state filled here.
            CreateInitialGameState(episodeJson, episode);
            CreateFeedback(episodeJson, episode);
            CreateConditions(episodeJson, episode);
            CreateComponents(episodeJson, episode);
            CreateModules(episodeJson, episode);
            CreateNodes(episodeJson, _transitionEffectSource, episode);
            CreateAdventureMap(episodeJson, episode);

            return episode;
        }

        private void CreateInitialGameState(JToken episodeJson, IEpisode episode) {
            // RootJsonReader reads the markers with MarkerDeserializer, and they are appended to
            // the episode's game state.
            var markers = RootJsonReader.ReadInitialGameState(episodeJson, MarkerDeserializer);

            episode.GameState.AddRange(markers);
        }

        private void CreateFeedback(JToken episodeJson, IEpisode episode) {
            var component = RootJsonReader.ReadFeedback(episodeJson, FeedbackDeserializer);
            episode.Feedback.AddRange(component);
        }

        private void CreateConditions(JToken episodeJson, IEpisode episode) {
            var conditions = RootJsonReader.ReadConditions(episodeJson, ConditionDeserializer);

            episode.Conditions.AddRange(conditions);
        }

        private void CreateNodes(JToken episodeJson, ITransitionEffectSource transitionEffectSource, IEpisode episode) {
            // Nodes take the already filled module container and the transition source, which may
            // be null.
            var nodeContainer = RootJsonReader.ReadNodes(episodeJson, episode.Modules, transitionEffectSource);

            episode.Nodes.AddRange(nodeContainer);
        }

        private void CreateModules(JToken episodeJson, IEpisode episode) {
          // episode.Staging is passed along with the module reader, whose dependency type is
          // IAssetInstanceSource.
          var module = RootJsonReader.ReadModules(episodeJson, ModuleDeserializer, episode.Staging);

          episode.Modules.AddRange(module);
        }

        private void CreateComponents(JToken episodeJson, IEpisode episode) {
          var component = RootJsonReader.ReadComponents(episodeJson, ComponentDeserializer);
          episode.Components.AddRange(component);

            // Components that ConvertAllFilterNull yields as IStagingComponent are also added to
            // episode.Stagings. EpisodeDeserializerDependenciesProvider searches those stagings to
            // map asset instance ids to asset ids.
            var stagings = component.ConvertAllFilterNull<IStagingComponent>();
            episode.Stagings.AddRange(stagings);
        }

        private void CreateAdventureMap(JToken episodeJson, IEpisode episode) {
            IAdventureMapData adMap = null;

            // The map is optional twice over: with no reader or no adventure map key,
            // AdventureMapData keeps whatever value the episode gave it.
            if (AdventureMapDeserializer != null) {
                var adventureMapToken = episodeJson[Keys.Json.AdventureMapKey];

                if (adventureMapToken != null) {
                    adMap = AdventureMapDeserializer.FromJson(adventureMapToken, episode.GameState);

                    episode.AdventureMapData = adMap;
                }
            }
        }

        /// <summary>
        /// Throws ArgumentNullException if either input is null, then parses both strings. Because
        /// validation throws on failure, it returns true whenever it returns at all, with both out
        /// values set.
        /// </summary>
        private static bool ParseAndValidateJson(string rawEpisodeJson, string rawEpisodeSchema, out JToken episodeJson, out JsonSchema episodeSchema) {
            if (rawEpisodeJson == null) {
                throw new ArgumentNullException("rawEpisodeJson");
            }
            if (rawEpisodeSchema == null) {
                throw new ArgumentNullException("rawEpisodeSchema");
            }

            episodeJson = JsonUtils.ParseJson(rawEpisodeJson);
            episodeSchema = JsonUtils.ParseJsonSchema(rawEpisodeSchema);

            IsEpisodeJsonValid(episodeJson, episodeSchema);
            return true;
        }

        /// <summary>
        /// Checks whether the episode json is valid according to the passed episode schema.
        /// </summary>
        /// <returns>Whether the episode json is valid.</returns>
        /// <param name="episodeJson">Episode json to check against the schema.</param>
        /// <param name="episodeSchema">Episode schema for validation.</param>
        public static bool IsEpisodeJsonValid(JToken episodeJson, JsonSchema episodeSchema) {
            // Invalid JSON raises ArgumentException instead of giving false, so callers receive
            // either true or an exception.
            if (!JsonUtils.IsJsonValid(episodeJson, episodeSchema)) {
                throw new ArgumentException("The passed episodeJson is not valid according to the episode schema!");
            }
            return true;
        }
        
        /// <summary>
        /// Creates a new episode and inits all its values from json without
        /// inserting the nodes into the nodes container.
        /// </summary>
        /// <returns>The Episode without its nodes.</returns>
        /// <param name="episodeJson">Episode JSON to read from.</param>
        /// <param name="callbacks">Callbacks instance for episode and nodes.</param>
        private IEpisode CreateInitialEpisodeInstance(JToken episodeJson, GamebookCallbacks callbacks, ILocalizedTextSource localizedTextSource) {
            string id = episodeJson.Value<string>(Keys.Json.ID);
            string title = episodeJson.Value<string>(Keys.Json.Episode.Title);
            string language = episodeJson.Value<string>(Keys.Json.Language);
            string initialNodeId = episodeJson.Value<string>(Keys.Json.Episode.InitialNodeId);
            string settingsAssetID = episodeJson.Value<string>(Keys.Json.SettingsAssetID);

            // The node graph is given only the initial node id and the callbacks here; CreateNodes
            // adds the nodes later through episode.Nodes.
            INodeGraph nodes = new NodeGraph(initialNodeId, callbacks);

            // The staging is named after the episode, so id "ep1" gives "Episode: ep1", and it is
            // offset by -50 on the x axis.
            string stagingName = $"Episode: {id}";
            Vector3 stagingOffset = new Vector3(-50f, 0, 0);
            Staging staging = new Staging(_assetManager, true, stagingName, stagingOffset);

            // Settings are looked up lazily: the function queries the asset manager on each call,
            // and the as cast yields null if the asset is not IEpisodeSettings. With no settings
            // asset id, the episode gets a null function.
            Func<IEpisodeSettings> getSettingsFunction = null;
            if (!String.IsNullOrEmpty(settingsAssetID)) {
                getSettingsFunction = () => _assetManager.GetAssetRepresentation(settingsAssetID) as IEpisodeSettings;
            }

            return new Episode(id, title, language, nodes, staging, localizedTextSource, getSettingsFunction);
        }
    }
}
