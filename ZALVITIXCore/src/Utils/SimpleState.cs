/*
 * The three delegate types match BaseState's hooks. SimpleState stores them at construction and
 * calls each only when it is not null, so a state without one does nothing at that point. Its
 * transitions come from When, as with any BaseState.
 */
namespace ZALVITIX.Core.Utils
{
    public delegate void EnterDelegate(IStateEvent currentEvent, IState previousState);

    public delegate void UpdateDelegate();

    public delegate void ExitDelegate(IStateEvent currentEvent, IState nextState);

    /// <summary>
    /// A state whose enter, update and exit are given as delegates; each may be null.
    /// </summary>
    public class SimpleState : BaseState
    {
        private readonly EnterDelegate _enterAction;
        private readonly UpdateDelegate _updateAction;
        private readonly ExitDelegate _exitAction;

        /// <summary>
        /// Any hook may be left out. For example, new SimpleState("Ready", updateAction: Tick) only
        /// reacts to Update.
        /// </summary>
        public SimpleState(string name, EnterDelegate enterAction = null, UpdateDelegate updateAction = null, ExitDelegate exitAction = null) : base(name)
        {
            _enterAction = enterAction;
            _updateAction = updateAction;
            _exitAction = exitAction;
        }

        public override void Update()
        {
            if (_updateAction != null)
                _updateAction();
        }

        /// <summary>
        /// Runs inside BaseState.Enter, before OnEnter is raised.
        /// </summary>
        protected override void EnterCore(IStateEvent currentEvent, IState previousState)
        {
            if (_enterAction != null)
                _enterAction(currentEvent, previousState);
        }

        /// <summary>
        /// Runs inside BaseState.Exit, before OnExit is raised.
        /// </summary>
        protected override void ExitCore(IStateEvent currentEvent, IState nextState)
        {
            if (_exitAction != null)
                _exitAction(currentEvent, nextState);
        }
    }
}
