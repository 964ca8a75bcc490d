using ZALVITIX.Core.AdventureMap;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Modules;
using ZALVITIX.Core.Nodes;
using ZALVITIX.Core.SaveState;
using RSG;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVITIX.Core.Episodes
{
    /// <summary>
    /// Implements the IEpisode class responsible for managing all playback and data related to an episode.
    /// </summary>
    public class Episode : IEpisode, IDeferredDependencyResolver, ISaveable, ILoadable
    {
        // Dependency resolver
        public bool HasResolvedDependencies { get; private set; }
        
        // Properties
        public string ID { get { return _id; } }
        public string Title { get { return _title; } }
        public string Language { get { return _language; } }
        public IBaseContainer<IFeedback> Feedback { get { return _feedback; } }
        public IBaseContainer<ICondition> Conditions { get { return _conditions; } }
        public IBaseContainer<IModuleComponent> Components { get; private set; }
        public IBaseContainer<IStagingComponent> Stagings { get { return _stagings; } }
        public IBaseContainer<IModule> Modules { get { return _modules; } }
        public IBaseContainer<INode> Nodes { get { return _nodes; } }
        /// <summary>
        /// Reads through to the node graph on every access, so it follows playback without being
        /// stored here.
        /// </summary>
        public INode CurrentNode { get { return _nodeGraph.CurrentNode; } }
        /// <summary>
        /// Null when there is no current node; the null-conditional keeps this getter from throwing
        /// before playback has begun.
        /// </summary>
        public IModule CurrentModule { get { return CurrentNode?.Module; } }
        
        public IGameState GameState { get; protected set; }

        public IEpisodeSettings Settings
        {
            get
            {
                // Settings are optional, and without a callback every caller receives null.
                if (_getSettings != null)
                {
                    return _getSettings();
                }

                return null;
            }
        }

        public IAdventureMapData AdventureMapData { get; set; }
        
        /// <summary>
        /// Gets the localized text source.
        /// </summary>
        public ILocalizedTextSource LocalizedTextSource { get; private set; }
        
        public IStaging Staging { get; private set; }
        
        // Playback events
        public event Action<IEpisode> PlaybackStarted;
        public event Action<IEpisode> PlaybackResumed;
        public event Action<IEpisode> PlaybackFinished;
        public event Action<IEpisode> PlaybackReset;

        // Private members
        private readonly string _id;
        private readonly string _title;
        private readonly string _language;

        private readonly IBaseContainer<IFeedback> _feedback;
        private readonly IBaseContainer<ICondition> _conditions;
        private readonly IBaseContainer<IStagingComponent> _stagings;
        private readonly IBaseContainer<IModule> _modules;
        private readonly IBaseContainer<INode> _nodes;
        private readonly Func<IEpisodeSettings> _getSettings;
        private readonly INodeGraph _nodeGraph;

        private bool _isInitialized;
        
        // Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Episode"/> class.
        /// </summary>
        /// <param name="id">Episode ID.</param>
        /// <param name="title">Human-readable title of the episode.</param>
        /// <param name="language">Language ID of the current language (e.g., en, fr, etc.)</param>
        /// <param name="nodeGraph">Contains the graph of this episodes nodes.</param>
        /// <param name="staging">Contains the playback elements</param>
        /// <param name="localizedTextSource">Contains the implementation that provides translations for localized strings.</param>
        /// <param name="getSettings">Optional callback to obtain settings that are provided by the platform used.</param>
        public Episode(string id, string title, string language, INodeGraph nodeGraph, IStaging staging, ILocalizedTextSource localizedTextSource, Func<IEpisodeSettings> getSettings = null)
        {
            _id = id;
            _title = title;
            _language = language;

            _nodeGraph = nodeGraph;

            _stagings = new BaseContainer<IStagingComponent>();
            _conditions = new BaseContainer<ICondition>();
            _feedback = new BaseContainer<IFeedback>();
            Components = new BaseContainer<IModuleComponent>();
            _modules = new BaseContainer<IModule>();
            _nodes = new BaseContainer<INode>();

            GameState = new GameState();

            Staging = staging;

            LocalizedTextSource = localizedTextSource;

            _getSettings = getSettings;

            // Subscribed once for the episode's lifetime and never removed here, so the graph's
            // start, resume and end are always forwarded as the episode's own events.
            _nodeGraph.OnNodeGraphStart += NodeGraph_OnNodeGraphStart;
            _nodeGraph.OnNodeGraphResume += NodeGraph_OnNodeGraphResume;
            _nodeGraph.OnNodeGraphEnd += NodeGraph_OnNodeGraphEnd;
        }

        /// <summary>
        /// Implementation called when the episode needs to be initialized before its playback. Resolves the dependencies, registers the assets required by the stagings and initializes the staging. The return value is a promise object.
        /// </summary>
        /// <returns>A promise that resolves once the episode is initialized.</returns>
        public IPromise InitializeAsync()
        {
            // A second call resolves immediately, so stagings do not register their required
            // assets twice.
            if (_isInitialized)
            {
                return Promise.Resolved();
            }

            // Dependencies are resolved before the asset loop, so stagings are complete when their
            // asset IDs are read.
            ResolveDependencies();

            foreach (var staging in Stagings)
            {
                Staging.RegisterRequiredAssets(staging.RequiredAssetIDs);
            }

            // The flag is set only after the staging has finished initializing; if the promise
            // rejects, the flag stays false and Play keeps refusing.
            return Staging.InitializeAsync().Then(() => _isInitialized = true);
        }

        /// <summary>
        /// Sets the appropriate graph to play.
        /// </summary>
        public void Play()
        {
            // Play must not start before the staging assets have been registered and initialized.
            if (!_isInitialized)
            {
                throw new Exception(string.Format("Please call {0}.{1}() before calling {2}()", GetType(), nameof(InitializeAsync), nameof(Play)));
            }
            _nodeGraph.Play();
        }

        /// <summary>
        /// Implementation that forces a pause. This might be necessary to pause the playback while an external condition is processed.
        /// </summary>
        public void Pause()
        {
            _nodeGraph.Pause();
        }

        /// <summary>
        /// Implementation that resets the episode to its initial state. The current point in the graph is reset to the initial position.
        /// </summary>
        public void ResetPlayback()
        {
            _nodeGraph.Reset();
            // Markers are cleared together with the graph position, so a reset replays from a
            // clean state.
            GameState.Reset();

            PlaybackReset?.Invoke(this);
        }

        public void ResetStaging()
        {
            Staging.Reset();
            // Clearing the flag makes the next InitializeAsync register the assets and initialize
            // the staging again; dependency resolution is not repeated.
            _isInitialized = false;
        }

        /// <summary>
        /// Called to ensure that all dependencies of the episode's components, etc, are handled.
        /// </summary>
        public void ResolveDependencies()
        {
            // Guards against adding the nodes to the graph a second time.
            if (HasResolvedDependencies)
            {
                return;
            }

            foreach (var node in _nodes)
            {
                node.ResolveDependencies();
            }

            foreach (var module in _modules)
            {
                module.ResolveDependencies();
            }

            // Conditions, feedback, components and the game state are resolved only when an item
            // implements the resolver and has not resolved yet; nodes and modules are always
            // called.
            ResolveDependenciesIfRequired(_conditions);
            ResolveDependenciesIfRequired(_feedback);
            ResolveDependenciesIfRequired(Components);
            ResolveDependenciesIfRequired(GameState);

            // Nodes are handed to the graph only after every node and module has resolved its
            // dependencies.
            _nodeGraph.AddNodeRange(_nodes);

            HasResolvedDependencies = true;
        }
        
        public ISaveStateItem GetSaveState()
        {
            // Requires a current node and module; with no node playing, this line throws. Only
            // components that implement ISaveable are kept.
            List<ISaveable> saveableComponents = CurrentModule.Components.ConvertAllFilterNull<ISaveable>();

            // The episode ID is stored so that RestoreFromSaveState can reject a state saved by a
            // different episode.
            return new EpisodeSaveState
            {
                SavedEntityID = ID,
                CurrentNodeID = CurrentNode.ID,
                Markers = GameState,
                CurrentComponentSaveStates = saveableComponents.Select(c => c.GetSaveState()),
                ActiveAssetSaveStates = Staging.GetActiveAssetSaveStates()
            };
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            // Component lookups by ID depend on the episode having been wired, so restoring before
            // initialization still works.
            if (!HasResolvedDependencies)
            {
                ResolveDependencies();
            }

            EpisodeSaveState episodeSaveState = saveState as EpisodeSaveState;

            // A state of the wrong type or from another episode is logged and ignored, leaving
            // progress unchanged.
            if (episodeSaveState == null || episodeSaveState.SavedEntityID != ID)
            {
                Debug.LogError("Invalid save state for episode " + ID);
                return;
            }
            // This only marks where playback should resume; the jump happens when the graph is
            // played.
            _nodeGraph.SetResumeFromNode(episodeSaveState.CurrentNodeID);
            GameState.CopyMarkerValues(episodeSaveState.Markers);

            foreach (ISaveStateItem saveStateItem in episodeSaveState.CurrentComponentSaveStates)
            {
                // Components are matched by their saved ID; those that are not ILoadable are
                // skipped.
                IModuleComponent currentComponent = Components.Get(saveStateItem.SavedEntityID);

                if (currentComponent is ILoadable loadable)
                {
                    loadable.RestoreFromSaveState(saveStateItem);
                }
            }
            Staging.RestoreActiveAssetsFromSaveStates(episodeSaveState.ActiveAssetSaveStates);
        }
        
        /// <summary>
        /// Delegate method that is called when the node graph start node has been started. Signals the playback started event.
        /// </summary>
        /// <param name="nodeGraph">The node graph that started playback.</param>
        private void NodeGraph_OnNodeGraphStart(INodeGraph nodeGraph)
        {
            PlaybackStarted?.Invoke(this);
        }

        /// <summary>
        /// Delegate method that is called when the node graph resume node has been started. Signals the playback resumed event.
        /// </summary>
        /// <param name="nodeGraph">The node graph that resumed playback.</param>
        private void NodeGraph_OnNodeGraphResume(INodeGraph nodeGraph)
        {
            PlaybackResumed?.Invoke(this);
        }

        /// <summary>
        /// Delegate method that is called when the node graph end node has been started. Signals the playback finished event.
        /// </summary>
        /// <param name="nodeGraph">The node graph that finished playback.</param>
        private void NodeGraph_OnNodeGraphEnd(INodeGraph nodeGraph)
        {
            PlaybackFinished?.Invoke(this);
        }

        /// <summary>
        /// Ensures that the dependencies of the given container are handled if required by any of its members
        /// </summary>
        /// <typeparam name="T">The type the container is parameterized with: it defines the type of the IIDIdentified object stored.</typeparam>
        /// <param name="container">The container to check.</param>
        private void ResolveDependenciesIfRequired<T>(IBaseContainer<T> container) where T : IIDIdentified<string>
        {
            // Items that do not implement IDeferredDependencyResolver need no resolution and pass
            // through untouched.
            foreach (var item in container)
            {
                var resolver = item as IDeferredDependencyResolver;
                if (resolver != null && !resolver.HasResolvedDependencies)
                {
                    resolver.ResolveDependencies();
                }
            }
        }
    }
}
