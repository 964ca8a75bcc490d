using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Modules;
using ZALVITIX.Core.Utils;
using RSG;
using System;
using System.Collections.Generic;

namespace PELRIMEX.Adapter
{
    /// <seealso cref="ZALVITIX.Core.Utils.StateMachine{ZALVITIX.Core.States.IModuleState}" />
    /// <seealso cref="ZALVITIX.Core.Modules.IModule" />
    /// <seealso cref="ZALVITIX.Core.IIDIdentified{System.String}" />
    /// <seealso cref="ZALVITIX.Core.IDeferredDependencyResolver" />
    public class PELRIMEXModule : StateMachine<IModuleState>, IModule
    {
        readonly IStateEvent _endEvent;

        readonly InitializeEvent _initializeEvent;

        readonly IStateEvent _pauseEvent;

        readonly IStateEvent _playEvent;

        readonly IStateEvent _resetEvent;

        readonly UninitializeEvent _uninitializeEvent;

        readonly IAssetInstanceSource _assetInstanceSource;

        readonly Func<ITimeComponent> _getTimeComponent;

        readonly Func<List<IModuleComponent>> _getComponents;

        /// <summary>
        ///     Occurs when [on request update end].
        /// </summary>
        public event Action<IModule> OnRequestUpdateEnd;

        /// <summary>
        ///     Occurs when [on request update start].
        /// </summary>
        public event Action<IModule> OnRequestUpdateStart;

        /// <summary>
        ///     Initializes a new instance of the <see cref="PELRIMEXModule" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="title">The title.</param>
        /// <param name="assetInstanceSource">The asset instance source.</param>
        /// <param name="getTimeComponent">Function to retrieve a time component.</param>
        /// <param name="getComponents">Function to retrieve a a list of components.</param>
        /// <param name="stagingComponentID">Staging ID</param>
        /// <exception cref="System.ArgumentNullException">id</exception>
        public PELRIMEXModule(
            string id,
            string title,
            IAssetInstanceSource assetInstanceSource,
            Func<ITimeComponent> getTimeComponent,
            Func<List<IModuleComponent>> getComponents,
            string stagingComponentID)
        {
            if( id == null )
            {
                throw new ArgumentNullException("id");
            }

            ID = id;
            Title = title;
            StagingComponentID = stagingComponentID;

            _assetInstanceSource = assetInstanceSource;
            _getTimeComponent = getTimeComponent;
            _getComponents = getComponents;

            _endEvent = new StateEvent("End");
            _initializeEvent = new InitializeEvent("Initialize");
            _pauseEvent = new StateEvent("Pause");
            _playEvent = new StateEvent("Play");
            _resetEvent = new StateEvent("Reset");
            _uninitializeEvent = new UninitializeEvent("Uninitialize");
        }

        /// <summary>
        ///     Gets the finished.
        /// </summary>
        /// <value>
        ///     The finished.
        /// </value>
        public IModuleState Finished
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the initializing.
        /// </summary>
        /// <value>
        ///     The initializing.
        /// </value>
        public IModuleState Initializing
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the paused.
        /// </summary>
        /// <value>
        ///     The paused.
        /// </value>
        public IModuleState Paused
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the playing.
        /// </summary>
        /// <value>
        ///     The playing.
        /// </value>
        public IModuleState Playing
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the ready.
        /// </summary>
        /// <value>
        ///     The ready.
        /// </value>
        public IModuleState Ready
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the uninitialized.
        /// </summary>
        /// <value>
        ///     The uninitialized.
        /// </value>
        public IModuleState Uninitialized
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the uninitializing.
        /// </summary>
        /// <value>
        ///     The uninitializing.
        /// </value>
        public IModuleState Uninitializing
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the components.
        /// </summary>
        /// <value>
        ///     The components.
        /// </value>
        public IBaseContainer<IModuleComponent> Components
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the identifier.
        /// </summary>
        /// <value>
        ///     The identifier.
        /// </value>
        public string ID
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the title.
        /// </summary>
        /// <value>
        ///     The title.
        /// </value>
        public string Title
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the staging component identifier.
        /// </summary>
        /// <value>
        ///     The staging component identifier.
        /// </value>
        public string StagingComponentID
        {
            get;
            private set;
        }

        ModuleStateType IModule.StateType => CurrentState.Type;

        /// <summary>
        ///     Gets the triggers.
        /// </summary>
        /// <value>
        ///     The triggers.
        /// </value>
        public IBaseContainer<ITrigger> Triggers
        {
            get;
            private set;
        }

        /// <summary>
        ///     Resolves the dependencies.
        /// </summary>
        public void ResolveDependencies()
        {
            // Idempotent: the container, states and transitions are built once, so a second call
            // returns without calling the component or time-component callbacks again.
            if( HasResolvedDependencies == true )
            {
                return;
            }

            // The callbacks are only invoked here, so component lookup is deferred until the first
            // Initialize, Pause or Play (via CheckDependencies) or an explicit call.
            var getComponents = _getComponents;

            // Has to be a list because of all the call backs.
            var components = getComponents();

            var timeComponent = _getTimeComponent();

            // The time component's triggers go in first, ahead of every other component's
            // triggers.
            Triggers = new BaseContainer<ITrigger>();

            // Add the time components trigger too.
            Triggers.AddRange(( (ITriggerComponent)timeComponent ).Triggers);

            // Each component resolves its own dependencies before its triggers are gathered, so
            // those triggers come from a resolved component. Components that are not trigger
            // components are still kept in Components.
            foreach( var triggerComponent in components )
            {
                if( triggerComponent is IDeferredDependencyResolver )
                {
                    // First resolve the component's dependencies before resolving our dependencies
                    ( triggerComponent as IDeferredDependencyResolver ).ResolveDependencies();
                }

                var trigger = triggerComponent as ITriggerComponent;
                if( trigger == null )
                {
                    continue;
                }

                Triggers.AddRange(trigger.Triggers);
            }

            // The cast assumes every gathered trigger implements IDeferredDependencyResolver; one
            // that doesn't makes the cast yield null and the call throws.
            foreach( var trigger in Triggers )
            {
                // Resolve the trigger's (which can also be a action) dependencies
                ( trigger as IDeferredDependencyResolver ).ResolveDependencies();
            }

            Components = new BaseContainer<IModuleComponent>(components);

            // Create necessary states
            Uninitialized = new SimpleModuleState(
                "Uninitialized",
                ModuleStateType.Uninitialized);

            Finished = new SimpleModuleState(
                "Finished",
                ModuleStateType.Finished);

            // All stateful states share the same components list object, and the three time-driven
            // states share the one time component.
            Initializing = new InitializingState(_assetInstanceSource, components);
            Uninitializing = new UninitializingState(components);

            Playing = new PlayingState(timeComponent, components);
            Paused = new PausedState(timeComponent, components);
            Ready = new ReadyState(timeComponent, components);

            // Current state needs to be set manually
            CurrentState = Uninitialized;

            // Set all state transitions
            SetupStateTransitions();

            HasResolvedDependencies = true;
        }

        /// <summary>
        ///     Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        ///     <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality only matches objects of type PELRIMEXModule compared by ID.
            if( obj == null || ( obj is PELRIMEXModule ) == false )
            {
                return false;
            }

            return ID == ( (PELRIMEXModule)obj ).ID;
        }

        public bool HasResolvedDependencies
        {
            get;
            private set;
        }

        /// <summary>
        ///     Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        ///     A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // ID is non-null by the constructor check, so hashing cannot throw; it agrees with
            // Equals since both use only ID.
            return ID.GetHashCode();
        }

        /// <summary>
        ///     Initializes this instance.
        /// </summary>
        public IPromise<IModuleState> Initialize()
        {
            // Initialize, Pause and Play resolve dependencies lazily; Reset, End and Uninitialize
            // do not, so calling them first runs against states that are still null.
            CheckDependencies();

            // Here the end callback is attached before the start event fires; if the promise is
            // already resolved, listeners see update end before update start.
            var promise = HandleEventAsync(_initializeEvent);
            promise.Done(s => FireOnRequestUpdateEnd());
            FireOnRequestUpdateStart();
            return promise;
        }

        /// <summary>
        ///     Pauses this instance.
        /// </summary>
        public IPromise<IModuleState> Pause()
        {
            CheckDependencies();

            var promise = HandleEventAsync(_pauseEvent);
            FireOnRequestUpdateStart();
            promise.Done(
                s =>
                {
                    FireOnRequestUpdateEnd();

                });
            return promise;
        }

        /// <summary>
        ///     Plays this instance.
        /// </summary>
        /// <returns>
        ///     <see cref="IPromise&lt;IModule&gt;" />
        /// </returns>
        public IPromise<IModuleState> Play()
        {
            CheckDependencies();

            // No Done handler is attached, so Play never raises update end; listeners stay in the
            // started state while the module plays.
            var promise = HandleEventAsync(_playEvent);
            FireOnRequestUpdateStart();
            return promise;
        }

        /// <summary>
        ///     Resets this instance.
        /// </summary>
        public IPromise<IModuleState> Reset()
        {
            var promise = HandleEventAsync(_resetEvent);
            FireOnRequestUpdateStart();
            promise.Done(
                s =>
                {
                    FireOnRequestUpdateEnd();

                });
            return promise;
        }

        /// <summary>
        ///     Ends this instance.
        /// </summary>
        public IPromise<IModuleState> End()
        {
            var promise = HandleEventAsync(_endEvent);
            FireOnRequestUpdateStart();
            promise.Done(
                s => FireOnRequestUpdateEnd());
            return promise;
        }

        /// <summary>
        ///     Uninitializes this instance.
        /// </summary>
        public IPromise<IModuleState> Uninitialize()
        {
            // As in Initialize, Done is attached before the start event, so a synchronously
            // resolved promise reports end before start.
            var promise = HandleEventAsync(_uninitializeEvent);
            promise.Done(
                s =>
                {
                    FireOnRequestUpdateEnd();
                });
                
            FireOnRequestUpdateStart();
            return promise;
        }

        /// <summary>
        ///     Fires the on request update end.
        /// </summary>
        void FireOnRequestUpdateEnd()
        {
            OnRequestUpdateEnd?.Invoke(this);
        }

        /// <summary>
        ///     Fires the on request update start.
        /// </summary>
        void FireOnRequestUpdateStart()
        {
            OnRequestUpdateStart?.Invoke(this);
        }

        /// <summary>
        ///     Sets up state trnasitions.
        /// </summary>
        void SetupStateTransitions()
        {
            // Pause or Play from Uninitialized still goes only to Initializing; reaching Ready
            // needs a second Initialize or Play.
            Uninitialized
                .When(_initializeEvent,
                  Initializing)
                .When(_pauseEvent,
                  Initializing)
                .When(_playEvent,
                  Initializing);

            Initializing
                .When(_playEvent,
                  Ready)
                .When(_initializeEvent,
                  Ready)
                .When(_uninitializeEvent,
                  Uninitializing);
            
            Uninitializing
                .When(_uninitializeEvent,
                       Uninitialized);

            Ready
                .When(_playEvent,
                  Playing)
                .When(_uninitializeEvent,
                       Uninitializing);

            // Reset and Uninitialize from Playing go to Paused, and from Paused go to Ready, so
            // fully unloading a playing module takes several Uninitialize calls: Playing, Paused,
            // Ready, Uninitializing, Uninitialized.
            Playing
                .When(_endEvent,
                  Finished)
                .When(_pauseEvent,
                  Paused)
                .When(_resetEvent,
                  Paused)
                .When(_uninitializeEvent,
                  Paused);

            Paused
                .When(_playEvent,
                  Playing)
                .When(_resetEvent,
                  Ready)
                .When(_uninitializeEvent,
                  Ready);

            // Play from Finished goes back to Ready, not directly to Playing; a second Play
            // restarts.
            Finished
                .When(_playEvent,
                  Ready)
                .When(_resetEvent,
                  Ready)
                .When(_uninitializeEvent,
                  Uninitializing);
        }

        /// <summary>
        ///     Checks the dependencies.
        /// </summary>
        void CheckDependencies()
        {
            // Lazily resolves on first use so callers need not call ResolveDependencies
            // themselves.
            if( HasResolvedDependencies == false)
            {
                ResolveDependencies();
            }
        }
    }
}
