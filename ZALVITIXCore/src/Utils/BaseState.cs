/*
 * A subclass adds behaviour through EnterCore, ExitCore and Update, while the table filled by When
 * decides where HandleEvent leads. Enter and Exit run the core hook first and raise OnEnter or
 * OnExit afterwards, passing this state. Events are dictionary keys, so they match by Equals and
 * GetHashCode; StateEvent overrides neither and so matches only the same instance.
 */
using System;
using System.Collections.Generic;
using RSG;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// A state with its own table of transitions, one per event.
    /// </summary>
    public abstract class BaseState : IState
    {
        /// <summary>
        /// Holds at most one transition per event, and a later When for the same event replaces the
        /// earlier one.
        /// </summary>
        private readonly Dictionary<IStateEvent, StateTransition> _transitions = new Dictionary<IStateEvent, StateTransition>();

        public string Name { get; private set; }

        public event Action<IStateInformation> OnEnter;
        public event Action<IStateInformation> OnExit;

        protected BaseState(string name)
        {
            Name = name;
        }

        public StateTransition GetTransition(IStateEvent currentEvent)
        {
            StateTransition transition;
            return _transitions.TryGetValue(currentEvent, out transition) ? transition : null;
        }

        public bool HasTransitionFor(IStateEvent currentEvent)
        {
            return _transitions.ContainsKey(currentEvent);
        }

        /// <summary>
        /// The next state for the event, or this state when it has no transition for it.
        /// </summary>
        public IState HandleEvent(IStateEvent currentEvent)
        {
            var transition = GetTransition(currentEvent);
            // A transition may return this same state; StateMachine then skips Exit and Enter.
            return transition != null ? transition(this, currentEvent) : this;
        }

        public virtual IPromise<IState> HandleEventAsync(IStateEvent currentEvent)
        {
            // Resolves at once. Subclasses may override this to finish later.
            return Promise<IState>.Resolved(HandleEvent(currentEvent));
        }

        public IState When(IStateEvent currentEvent, StateTransition transition)
        {
            // The indexer overwrites instead of throwing. Returning this lets calls chain, as in
            // s.When(a, x).When(b, y).
            _transitions[currentEvent] = transition;
            return this;
        }

        public IState When(IStateEvent currentEvent, IState stateToGoTo)
        {
            // The target is captured, so this transition ignores the event and the current state.
            return When(currentEvent, (state, e) => stateToGoTo);
        }

        public void Enter(IStateEvent currentEvent, IState previousState)
        {
            EnterCore(currentEvent, previousState);
            // Subscribers run only after EnterCore, so they see the state fully entered.
            if (OnEnter != null)
                OnEnter(this);
        }

        public void Exit(IStateEvent currentEvent, IState nextState)
        {
            ExitCore(currentEvent, nextState);
            if (OnExit != null)
                OnExit(this);
        }

        public virtual void Update()
        {
        }

        protected virtual void EnterCore(IStateEvent currentEvent, IState previousState)
        {
        }

        protected virtual void ExitCore(IStateEvent currentEvent, IState nextState)
        {
        }
    }
}
