/*
 * A module is a state machine whose states are built on demand. ResolveDependencies fetches the
 * component list and time component from the supplied factories, collects triggers, resolves
 * deferred and trigger dependencies, then creates the seven states and wires their transitions,
 * starting in Uninitialized. Initialize, Pause and Play resolve dependencies first if needed. Each
 * public command sends one event to the state machine and raises OnRequestUpdateStart, and most
 * also raise OnRequestUpdateEnd when the transition completes. Equality and hashing use the ID
 * alone.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Modules
{
    public class Module : StateMachine<IModuleState>, IModule
    {
        /// <summary>
        /// Created once in the constructor and shared by SetupStateTransitions and the command
        /// methods.
        /// </summary>
        private readonly IStateEvent _endEvent;
        private readonly InitializeEvent _initializeEvent;
        private readonly IStateEvent _pauseEvent;
        private readonly IStateEvent _playEvent;
        private readonly IStateEvent _resetEvent;
        private readonly UninitializeEvent _uninitializeEvent;

        private readonly IAssetInstanceSource _assetInstanceSource;
        /// <summary>
        /// Factories rather than values, so the components and time component are fetched only when
        /// ResolveDependencies runs.
        /// </summary>
        private readonly Func<ITimeComponent> _getTimeComponent;
        private readonly Func<List<IModuleComponent>> _getComponents;

        #region [ Module Components ]

        /// <summary>
        /// The state properties stay null until ResolveDependencies creates them.
        /// </summary>
        public IModuleState Finished { get; private set; }

        public IModuleState Initializing { get; private set; }

        public IModuleState Paused { get; private set; }

        public IModuleState Playing { get; private set; }

        public IModuleState Ready { get; private set; }

        public IModuleState Uninitialized { get; private set; }

        public IModuleState Uninitializing { get; private set; }

        #endregion

        #region IModule Implementation

        public IBaseContainer<IModuleComponent> Components { get; private set; }

        public string ID { get; private set; }

        public string Title { get; private set; }

        /// <summary>
        /// Only meaningful once ResolveDependencies has set CurrentState.
        /// </summary>
        ModuleStateType IModule.StateType
        {
            get { return CurrentState.Type; }
        }

        /// <summary>
        /// Null until ResolveDependencies fills it.
        /// </summary>
        public IBaseContainer<ITrigger> Triggers { get; private set; }

        /// <summary>
        /// Modules can have circular dependencies between trigger listeners and emitters of the same type.
        /// Thats why the dependency resolving needs to be done after the object described in the json are fully initialized.
        /// </summary>
        public bool HasResolvedDependencies { get; private set; }

        #endregion

        public event Action<IModule> OnRequestUpdateEnd;

        public event Action<IModule> OnRequestUpdateStart;

        /// <summary>
        /// Only id is null-checked here; the factories are first invoked in ResolveDependencies.
        /// </summary>
        public Module(string id, string title, IAssetInstanceSource assetInstanceSource, Func<ITimeComponent> getTimeComponent, Func<List<IModuleComponent>> getComponents)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            ID = id;
            Title = title;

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

        public void ResolveDependencies()
        {
            // Runs at most once. HasResolvedDependencies is set only at the very end, so an
            // exception partway through leaves it false and the next call starts over.
            if(HasResolvedDependencies == true)
                return;

            var components = _getComponents.Invoke();
            var time = _getTimeComponent.Invoke();

            Triggers = new BaseContainer<ITrigger>();
            // Trigger order is the time component's triggers first, then each trigger component's
            // triggers in component order.
            Triggers.AddRange(time.Triggers);
            foreach (var component in components)
            {
                // A component that is both a deferred resolver and a trigger component has its own
                // dependencies resolved before its triggers are collected.
                if (component is IDeferredDependencyResolver)
                    (component as IDeferredDependencyResolver).ResolveDependencies();

                var tc = component as ITriggerComponent;
                if (tc != null)
                    Triggers.AddRange(tc.Triggers);
            }

            // Trigger dependencies are resolved only after every trigger has been collected, which
            // is what lets listeners and emitters refer to each other in a cycle.
            foreach (var trigger in Triggers)
            {
                trigger.ResolveDependencies();
            }

            Components = new BaseContainer<IModuleComponent>(components);

            // All states share the one component list and time component fetched in this call.
            Uninitialized = new SimpleModuleState("Uninitialized", ModuleStateType.Uninitialized);
            Finished = new SimpleModuleState("Finished", ModuleStateType.Finished);
            Initializing = new InitializingState(_assetInstanceSource, components);
            Uninitializing = new UninitializingState(components);
            Playing = new PlayingState(time, components);
            Paused = new PausedState(time, components);
            Ready = new ReadyState(time, components);

            CurrentState = Uninitialized;

            // Transitions are wired only after all seven states exist, since each When call names
            // a target state.
            SetupStateTransitions();

            HasResolvedDependencies = true;
        }

        /// <summary>
        /// Two modules are equal when their IDs match, which is why the constructor rejects a
        /// null id.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Matches any Module by ID. Because the constructor rejects a null id, GetHashCode
            // cannot hit a null ID.
            if (obj == null || obj is Module == false)
                return false;

            return ID == (obj as IModule).ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public IPromise<IModuleState> Initialize()
        {
            CheckDependencies();

            // Here the end handler is attached before the start request is raised, the reverse of
            // Pause. If the transition promise is already resolved, the end request therefore
            // fires before the start request.
            var p = HandleEventAsync(_initializeEvent);
            p.Done(s => FireOnRequestUpdateEnd());

            FireOnRequestUpdateStart();

            return p;
        }

        public IPromise<IModuleState> Pause()
        {
            CheckDependencies();

            var p = HandleEventAsync(_pauseEvent);
            FireOnRequestUpdateStart();
            p.Done(s => FireOnRequestUpdateEnd());

            return p;
        }

        public IPromise<IModuleState> Play()
        {
            CheckDependencies();

            // Play raises only the start request. No end request follows when the transition
            // completes.
            var p = HandleEventAsync(_playEvent);
            FireOnRequestUpdateStart();

            return p;
        }

        public IPromise<IModuleState> Reset()
        {
            // Reset, End and Uninitialize do not call CheckDependencies, so they rely on
            // dependencies having been resolved already.
            var p = HandleEventAsync(_resetEvent);
            FireOnRequestUpdateStart();
            p.Done(s => FireOnRequestUpdateEnd());

            return p;
        }

        public IPromise<IModuleState> End()
        {
            var p = HandleEventAsync(_endEvent);
            FireOnRequestUpdateStart();
            p.Done(s => FireOnRequestUpdateEnd());

            return p;
        }

        public IPromise<IModuleState> Uninitialize()
        {
            var p = HandleEventAsync(_uninitializeEvent);
            p.Done(s => FireOnRequestUpdateEnd());
            FireOnRequestUpdateStart();

            return p;
        }

        private void FireOnRequestUpdateEnd()
        {
            if (OnRequestUpdateEnd != null)
                OnRequestUpdateEnd(this);
        }

        private void FireOnRequestUpdateStart()
        {
            if (OnRequestUpdateStart != null)
                OnRequestUpdateStart(this);
        }

        /// <summary>
        /// Trace: Uninitialized, then Play leads to Initializing, Play to Ready, Play to Playing,
        /// End to Finished, and Reset back to Ready. Uninitialize from Playing goes to Paused, then
        /// Ready, then Uninitializing, then Uninitialized, so a full teardown from Playing takes
        /// four Uninitialize events. An event not listed for a state has no transition here.
        /// </summary>
        private void SetupStateTransitions()
        {
            Uninitialized
                .When(_initializeEvent, Initializing)
                .When(_pauseEvent, Initializing)
                .When(_playEvent, Initializing);
            Initializing
                .When(_playEvent, Ready)
                .When(_initializeEvent, Ready)
                .When(_uninitializeEvent, Uninitializing);
            Uninitializing.When(_uninitializeEvent, Uninitialized);
            Ready
                .When(_playEvent, Playing)
                .When(_uninitializeEvent, Uninitializing);
            Playing
                .When(_endEvent, Finished)
                .When(_pauseEvent, Paused)
                .When(_resetEvent, Paused)
                .When(_uninitializeEvent, Paused);
            Paused
                .When(_playEvent, Playing)
                .When(_resetEvent, Ready)
                .When(_uninitializeEvent, Ready);
            Finished
                .When(_playEvent, Ready)
                .When(_resetEvent, Ready)
                .When(_uninitializeEvent, Uninitializing);
        }

        /// <summary>
        /// When dependencies are not resolved, module is applied e.g. by a SetModule event from within a Trigger Emitter/ActionState.
        /// This might happen, if the trigger executes a SetModule event before the dependencies are resolved (for the moment).
        /// </summary>
        private void CheckDependencies()
        {
            if (HasResolvedDependencies == false)
            {
                ResolveDependencies();
            }
        }
    }
}
