using RSG;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// A state that does work before it lets an event move on: the next state is handed out once
    /// the promise of PerformTransitionCore resolves.
    /// </summary>
    public abstract class TransitionalState : BaseState
    {
        protected TransitionalState(string name) : base(name)
        {
        }

        public override IPromise<IState> HandleEventAsync(IStateEvent currentEvent)
        {
            return PerformTransitionCore(currentEvent).Then(() => Promise<IState>.Resolved(HandleEvent(currentEvent)));
        }

        protected virtual IPromise PerformTransitionCore(IStateEvent currentEvent)
        {
            return Promise.Resolved();
        }
    }
}
