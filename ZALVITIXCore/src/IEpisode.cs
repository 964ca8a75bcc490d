namespace ZALVITIX.Core {
    using ZALVITIX.Core.Assets;
    using ZALVITIX.Core.Episodes;
    using ZALVITIX.Core.AdventureMap;
    using ZALVITIX.Core.Localization;
    using ZALVITIX.Core.Nodes;
    using ZALVITIX.Core.Modules;
    using ZALVITIX.Core.SaveState;
    using ZALVITIX.Core.Components;
    using RSG;
    using System;

    /// <summary>
    /// Holds all the data for a episode and is able to control it by changing any data stored in this episode.
    /// (Check, if you maybe should use the IEpisodeController instead as controlling the episode 
    /// should be done by the EpisodeController. Only use the IEpisode if you are 100% sure what you are doing.)
    /// </summary>
    public interface IEpisode: IDeferredDependencyResolver, ISaveable, ILoadable {

        #region Properties

        /// <summary>
        /// IEpisode does not implement IIDIdentified&lt;string&gt;, so episodes cannot be held in
        /// an IBaseContainer. This ID stands on its own.
        /// </summary>
        string ID { get; }

        string Title { get; }

        /// <summary>
        /// Gets the current language of the current episode
        /// </summary>
        /// <value>The current language of the current episode</value>
        string Language { get; }

        /// <summary>
        /// Gets the current node of the current episode
        /// </summary>
        /// <value>The current node of the current episode</value>
        INode CurrentNode { get; }

        /// <summary>
        /// Module counterpart to CurrentNode. Both report the episode's present playback position.
        /// </summary>
        IModule CurrentModule { get; }


        /// <summary>
        /// Gets a collection of every node in this episode
        /// </summary>
        /// <value>Collection of every node in this episode</value>
        IBaseContainer<INode> Nodes { get; }

        /// <summary>
        /// Gets a collection of every module in this episode
        /// </summary>
        /// <value>Collection of every module in this episode</value>
        IBaseContainer<IModule> Modules { get; }

        /// <summary>
        /// Gets a collection of stagings for all modules and nodes in this episode.
        /// </summary>
        /// <value>Collection of stagings for all nodes/modules in this episode</value>
        IBaseContainer<IStagingComponent> Stagings {
            // IBaseContainer requires IIDIdentified<string>, so staging components are stored and
            // looked up by their string ID like nodes and modules.
            get;
        }

        /// <summary>
        /// Gets a collection of every feedback object in this episode
        /// </summary>
        /// <value>Collection of every feedback object in this episode</value>
        IBaseContainer<IFeedback> Feedback { get; }

        /// <summary>
        /// Gets a collection of every condition in this episode
        /// </summary>
        /// <value>Collection of every condition in this episode</value>
        IBaseContainer<ICondition> Conditions { get; }

        /// <summary>
        /// Gets a collection of every components in this episode
        /// </summary>
        /// <value>Collection of every component in this episode</value>
        IBaseContainer<IModuleComponent> Components { get; }

        /// <summary>
        /// Gets the current state of the game in this episode
        /// </summary>
        /// <value>The current state of the game in this episode</value>
        IGameState GameState { get; }

        /// <summary>
        /// Gets the episode settings object with a collection of settings for this episode
        /// </summary>
        /// <value>Settings object with a collection of settings for this episode</value>
        IEpisodeSettings Settings { get; }

        /// <summary>
        /// The only property here with a setter. Map data can be attached or replaced after the
        /// episode object exists.
        /// </summary>
        IAdventureMapData AdventureMapData { get; set; }

        /// <summary>
        /// Gets the ILocalizedTextSource object which holds all text needed for the episode
        /// </summary>
        /// <value>ILocalizedTextSource object which holds all text needed for the episode</value>
        ILocalizedTextSource LocalizedTextSource { get; }

        /// <summary>
        /// IStaging is also an IProgressItemLoader, so loading progress for this episode's assets
        /// is reported through this object.
        /// </summary>
        IStaging Staging { get; }
        #endregion
        #region Events

        /// <summary>
        /// Event is called when the playback of the episode starts.
        /// </summary>
        event Action<IEpisode> PlaybackStarted;

        /// <summary>
        /// Event is called when the playback of the episode resumes.
        /// </summary>
        /// <remarks> 
        /// This event is called when the playback resumes after having previously been paused.
        /// Resuming the playback from a saved state doesn't call this event but instead call PlaybackStarted
        /// </remarks>
        event Action<IEpisode> PlaybackResumed;

        /// <summary>
        /// Event is called when the playback of the episode is finished.
        /// </summary>
        event Action<IEpisode> PlaybackFinished;

        /// <summary>
        /// Event is called when the episode is reset.
        /// </summary>
        event Action<IEpisode> PlaybackReset;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        IPromise InitializeAsync();

        /// <summary>
        /// Starts the playback process of the episode
        /// </summary>
        void Play();

        /// <summary>
        /// Pauses the current playback in this episode
        /// </summary>
        void Pause();

        /// <summary>
        /// Resets the playback for this episode, so the episode starts at the beginning
        /// </summary>
        void ResetPlayback();

        /// <summary>
        /// Declared separately from ResetPlayback. Callers that need both playback and staging
        /// reset have to call each.
        /// </summary>
        void ResetStaging();

        #endregion
    }
}
