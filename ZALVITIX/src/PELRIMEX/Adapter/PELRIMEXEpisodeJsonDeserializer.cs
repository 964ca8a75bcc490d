/*
 * Turns episode JSON into an IEpisode. It first validates the JSON against the schema, then
 * creates a bare PELRIMEXEpisode with its node graph and staging, then fills in initial game
 * state, feedback, conditions, components, modules, nodes and the adventure map, in that order.
 * The order matters: modules are read against the episode's staging, nodes are read against the
 * modules already added, and the adventure map is read against the initial game state. The
 * per-type deserializers come from the constructor and can be replaced through the properties.
 * AdventureMapDeserializer can only be set through its property, and while it is null no adventure
 * map is built.
 */
using System;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.AdventureMap;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Json.Schema;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Modules;
using ZALVITIX.Core.Nodes;
using ZALVITIX.Core.IO;
using UnityEngine;

namespace PELRIMEX.Adapter
{
    public class PELRIMEXEpisodeJsonDeserializer : IEpisodeJsonDeserializer
    {
        /// <summary>
        /// Schema that CreateEpisode validates every episode against.
        /// </summary>
        private readonly JsonSchema _epsiodeSchema;
        private readonly AssetManager _assetManager;
        /// <summary>
        /// Optional; passed unchanged to node reading and may be null.
        /// </summary>
        private ITransitionEffectSource _transitionEffectSource;

        public IJsonDeserializer<IMarker> MarkerDeserializer { get; set; }
        public IJsonDeserializer<ICondition> ConditionDeserializer { get; set; }
        public IJsonDeserializer<IFeedback> FeedbackDeserializer { get; set; }
        public IJsonDeserializer<IModuleComponent> ComponentDeserializer { get; set; }
        public IJsonDeserializer<IModule, IAssetInstanceSource> ModuleDeserializer { get; set; }
        /// <summary>
        /// Not set by the constructor; CreateAdventureMap does nothing while this is null.
        /// </summary>
        public IJsonDeserializer<IAdventureMapData, IGameState> AdventureMapDeserializer { get; set; }

        public PELRIMEXEpisodeJsonDeserializer(JsonSchema episodeSchema, AssetManager assetManager,
            IJsonDeserializer<IModule, IAssetInstanceSource> moduleDeserializer,
            IJsonDeserializer<IModuleComponent> componentDeserializer,
            IJsonDeserializer<IMarker> markerDeserializer,
            IJsonDeserializer<IFeedback> feedbackDeserializer,
            IJsonDeserializer<ICondition> conditionDeserializer,
            ITransitionEffectSource transitionEffectSource = null)
        {
            _epsiodeSchema = episodeSchema;
            _assetManager = assetManager;
            _transitionEffectSource = transitionEffectSource;
            ModuleDeserializer = moduleDeserializer;
            ComponentDeserializer = componentDeserializer;
            MarkerDeserializer = markerDeserializer;
            FeedbackDeserializer = feedbackDeserializer;
            ConditionDeserializer = conditionDeserializer;
        }

        public IEpisode CreateEpisode(JToken episodeJson, GamebookCallbacks callbacks, ILocalizedTextSource localizedTextSource)
        {
            // IsEpisodeJsonValid throws ArgumentException instead of returning false when
            // validation fails, so invalid JSON reaches the caller as that exception.
            if (!IsEpisodeJsonValid(episodeJson, _epsiodeSchema))
            {
                Debug.LogError("Episode JSON does not validate against supplied schema.");
                return null;
            }

            // Later steps add into the containers of this instance, so it must exist before any of
            // them run.
            var episode = CreateInitialEpisodeInstance(episodeJson, callbacks, localizedTextSource);
            CreateInitialGameState(episodeJson, episode);
            CreateFeedback(episodeJson, episode);
            CreateConditions(episodeJson, episode);
            CreateComponents(episodeJson, episode);
            CreateModules(episodeJson, episode);
            CreateNodes(episodeJson, _transitionEffectSource, episode);
            CreateAdventureMap(episodeJson, episode);

            return episode;
        }

        private void CreateInitialGameState(JToken episodeJson, IEpisode episode)
        {
            // Initial markers are read with MarkerDeserializer and appended to the episode's game
            // state.
            episode.GameState.AddRange(RootJsonReader.ReadInitialGameState(episodeJson, MarkerDeserializer));
        }

        private void CreateFeedback(JToken episodeJson, IEpisode episode)
        {
            episode.Feedback.AddRange(RootJsonReader.ReadFeedback(episodeJson, FeedbackDeserializer));
        }

        private void CreateConditions(JToken episodeJson, IEpisode episode)
        {
            episode.Conditions.AddRange(RootJsonReader.ReadConditions(episodeJson, ConditionDeserializer));
        }

        private void CreateNodes(JToken episodeJson, ITransitionEffectSource transitionEffectSource, IEpisode episode)
        {
            // Nodes are read against episode.Modules, so CreateModules must already have filled
            // that container.
            IBaseContainer<INode> nodes = RootJsonReader.ReadNodes(episodeJson, episode.Modules, transitionEffectSource);
            episode.Nodes.AddRange(nodes);
        }

        private void CreateModules(JToken episodeJson, IEpisode episode)
        {
            // Modules are deserialized with the episode's staging as their asset instance source.
            episode.Modules.AddRange(RootJsonReader.ReadModules(episodeJson, ModuleDeserializer, episode.Staging));
        }

        private void CreateComponents(JToken episodeJson, IEpisode episode)
        {
            var components = RootJsonReader.ReadComponents(episodeJson, ComponentDeserializer);
            episode.Components.AddRange(components);

            // Components are registered twice: all of them into Components, and those
            // ConvertAllFilterNull yields as IStagingComponent also into Stagings.
            var stagingComponents = components.ConvertAllFilterNull<IStagingComponent>();
            episode.Stagings.AddRange(stagingComponents);
        }

        /// <summary>
        /// The adventure map is optional at two levels: it needs a deserializer, and it needs an
        /// "adventureMap" key in the JSON.
        /// </summary>
        private void CreateAdventureMap(JToken episodeJson, IEpisode episode)
        {
            IAdventureMapData adventureMapData = null;
            if (AdventureMapDeserializer != null)
            {
                JToken adventureMapJson = episodeJson["adventureMap"];
                if (adventureMapJson != null)
                {
                    adventureMapData = AdventureMapDeserializer.FromJson(adventureMapJson, episode.GameState);
                    episode.AdventureMapData = adventureMapData;
                }
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for a null JSON or schema string. Validation failure throws
        /// from IsEpisodeJsonValid, so the method returns true whenever it returns at all.
        /// </summary>
        private static bool ParseAndValidateJson(string rawEpisodeJson, string rawEpisodeSchema, out JToken episodeJson, out JsonSchema episodeSchema)
        {
            if (rawEpisodeJson == null)
            {
                throw new ArgumentNullException("rawEpisodeJson");
            }

            if (rawEpisodeSchema == null)
            {
                throw new ArgumentNullException("rawEpisodeSchema");
            }

            //  解析episodeJson
            episodeJson = JsonUtils.ParseJson(rawEpisodeJson);
            //  解析rawEpisodeSchema
            episodeSchema = JsonUtils.ParseJsonSchema(rawEpisodeSchema);
            //  校验
            IsEpisodeJsonValid(episodeJson, episodeSchema);

            return true;
        }

        /// <summary>
        /// Returns true or throws ArgumentException; it never returns false.
        /// </summary>
        public static bool IsEpisodeJsonValid(JToken episodeJson, JsonSchema episodeSchema)
        {
            if (!JsonUtils.IsJsonValid(episodeJson, episodeSchema))
            {
                throw new ArgumentException("The passed episodeJson is not valid according to the episode schema!");
            }

            return true;
        }

        /// <summary>
        /// Creates an initial instance of Episode without any Field, Path, Component or other objects.
        /// </summary>
        private IEpisode CreateInitialEpisodeInstance(JToken episodeJson, GamebookCallbacks callbacks,
            ILocalizedTextSource localizedTextSource)
        {
            var episodeID = episodeJson.Value<string>("id");
            var episodeTitle = episodeJson.Value<string>("title");
            var episodeLanguage = episodeJson.Value<string>("language");
            var initialNodeID = episodeJson.Value<string>("initialNodeId");
            var settingsAssetID = episodeJson.Value<string>("settingsAssetId");
            // "prepareNodeNum" is read as an int and stored on the episode as its prepare node
            // count.
            var minLoadNodeNum = episodeJson.Value<int>("prepareNodeNum");

            var nodeGraph = new NodeGraph(initialNodeID, callbacks);

            //	Setup Staging
            var stagingName = string.Format("Episode: {0}", episodeID);
            // The staging is created with its camera at x = -50 on the x axis.
            var defaultCameraPosition = new Vector3(-50f, 0, 0);
            var staging = new PELRIMEXStaging(_assetManager, true, stagingName, defaultCameraPosition);

            Func<IEpisodeSettings> episodeSettingsSource = null;
            // Settings are looked up lazily. The lambda asks the asset manager only when it is
            // invoked, so the settings asset need not be loaded during deserialization. The "as"
            // cast yields null if the representation is not IEpisodeSettings. With no
            // settingsAssetId the source stays null.
            if (!string.IsNullOrEmpty(settingsAssetID))
            {
                episodeSettingsSource = () => _assetManager.GetAssetRepresentation(settingsAssetID) as IEpisodeSettings;
            }

            var episode = new PELRIMEXEpisode(episodeID, episodeTitle, episodeLanguage, nodeGraph, staging, localizedTextSource, episodeSettingsSource);
            // The initial node ID goes both to the NodeGraph and to the episode itself.
            episode.SetInitialNodeID(initialNodeID);
            episode.SetPrepareNodeNum(minLoadNodeNum);

            return episode;
        }
    }
}
