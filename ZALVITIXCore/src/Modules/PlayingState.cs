/*
 * Module state that drives playback. Entering starts the time component and calls Play on each
 * IPlayable component. While this state is current, each Update passes the time component's Time
 * to every IUpdateable. Exiting does nothing, so stopping is left to the entry of the next state.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Utils;
using RSG;

namespace ZALVITIX.Core.Modules
{
    public class PlayingState : BaseState, IModuleState
    {
        private readonly ITimeComponent _timeComponent;
        private readonly List<IPlayable> _playables;
        private readonly List<IUpdateable> _updateables;

        public ModuleStateType Type
        {
            get { return ModuleStateType.Playing; }
        }

        public PlayingState(ITimeComponent timeComponent, List<IModuleComponent> components) : base(ModuleStateType.Playing.ToString())
        {
            if(timeComponent == null)
                throw new ArgumentNullException("timeComponent");

            _timeComponent = timeComponent;
            _playables = components.ConvertAllFilterNull<IPlayable>();
            _updateables = components.ConvertAllFilterNull<IUpdateable>();
        }

        public override void Update()
        {
            foreach (var updateable in _updateables)
            {
                // Time is read fresh for each updateable rather than once per Update call.
                updateable.Update(_timeComponent.Time);
            }
        }

        protected override void EnterCore(IStateEvent currentEvent, IState previousState)
        {
            // Time starts before the playables' Play calls.
            _timeComponent.Play();
            _playables.ForEach(p => p.Play());
        }

        protected override void ExitCore(IStateEvent currentEvent, IState nextState)
        {
            
        }
    }
}
