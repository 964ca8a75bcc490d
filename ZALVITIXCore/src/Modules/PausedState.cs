/*
 * Module state that, on entry, pauses the shared time component and then calls Pause on each
 * IPauseable component. It does nothing per frame or on exit, so resuming is left to the state
 * entered next; Playing, for example, calls Play on entry.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Utils;
using RSG;

namespace ZALVITIX.Core.Modules
{
    public class PausedState : BaseState, IModuleState
    {
        private ITimeComponent _timeComponent;
        private readonly List<IPauseable> _pausables;

        public ModuleStateType Type
        {
            get { return ModuleStateType.Paused; }
        }

        public PausedState(ITimeComponent timeComponent, List<IModuleComponent> components) : base("Paused")
        {
            if (components == null)
                throw new ArgumentNullException("components");

            _timeComponent = timeComponent;
            _pausables = components.ConvertAllFilterNull<IPauseable>();
        }

        public override void Update()
        {
            // do nothing
        }

        protected override void EnterCore(IStateEvent currentEvent, IState previousState)
        {
            // Time is paused first, then each pausable component in turn.
            _timeComponent.Pause();
            foreach (var pausable in _pausables)
            {
                pausable.Pause();
            }
        }

        protected override void ExitCore(IStateEvent currentEvent, IState nextState)
        {
            
        }
    }
}
