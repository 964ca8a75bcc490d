using RSG;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Runs a set of IState objects. HandleEventAsync keeps handing the same event to the current
    /// state for as long as that state has a transition for it, so one event can pass through
    /// several states (Uninitialized, Initializing, Ready, Playing for Play). The promise resolves
    /// with the state it stops in. A transition made meanwhile by another event ends the chain.
    /// </summary>
    public abstract class StateMachine<T> where T : class, IState
    {
        protected T CurrentState { get; set; }

        public IPromise<T> HandleEventAsync(IStateEvent currentEvent)
        {
            var state = CurrentState;
            if (state == null || !state.HasTransitionFor(currentEvent))
                return Promise<T>.Resolved(state);

            return state.HandleEventAsync(currentEvent).Then(next =>
            {
                var nextState = (T)next;
                if (nextState != state)
                {
                    state.Exit(currentEvent, nextState);
                    CurrentState = nextState;
                    nextState.Enter(currentEvent, state);
                }
                // An event handled while entering (a trigger that ends the module as it starts
                // playing) has moved on already, and this event stops where that one left off.
                return CurrentState == nextState ? HandleEventAsync(currentEvent) : Promise<T>.Resolved(CurrentState);
            });
        }

        public void Update()
        {
            if (CurrentState != null)
                CurrentState.Update();
        }
    }
}
