/*
 * Module state that rewinds a module. Entering resets the time component and then calls Reset on
 * every IResettable component; nothing happens per frame or on exit. Initializing, Paused and
 * Finished all lead into it in the module's transitions.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Utils;
using RSG;

namespace ZALVITIX.Core.Modules
{
    public class ReadyState : BaseState, IModuleState
    {
        private ITimeComponent _timeComponent;
        private readonly List<IResettable> _resettable;

        public ModuleStateType Type
        {
            get { return ModuleStateType.Ready; }
        }

        public ReadyState(ITimeComponent timeComponent, List<IModuleComponent> components) : base("Ready")
        {
            if (components == null)
                throw new ArgumentNullException("components");

            _timeComponent = timeComponent;
            _resettable = components.ConvertAllFilterNull<IResettable>();
        }

        public override void Update()
        {
            // do nothing
        }

        protected override void EnterCore(IStateEvent currentEvent, IState previousState)
        {
            // This reset also runs when the state is entered from Initializing, so components
            // begin their first play from a reset state.
            _timeComponent.Reset();

            foreach (var resettable in _resettable)
            {
                resettable.Reset();
            }
        }

        protected override void ExitCore(IStateEvent currentEvent, IState nextState)
        {
        }
    }
}
