/*
 * Game state machine state named "States.DebugKillApp" that cannot start the machine:
 * IsValidStartState is false and InitStateAsync always returns a rejected promise. It saves
 * nothing, because GetSaveState returns null, and it ignores any restored state.
 */
using ZALVITIX.Core.SaveState;
using RSG;
using System;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class DebugKillAppState : IGameStateMachineState, ISaveable, ILoadable
    {
        public DebugKillAppState()
        {
        }

        public string Name
        {
            get
            {
                return "States.DebugKillApp";
            }
        }

        public bool IsValidStartState
        {
            get
            {
                return false;
            }
        }

        public IPromise InitStateAsync()
        {
            // The rejection message includes the runtime type name, so whoever handles the failure
            // can see which state refused to start.
            return Promise.Rejected(new Exception(string.Format("{0} is not a valid starting state", GetType())));
        }

        public void OnLeaveApplication()
        {
        }

        public ISaveStateItem GetSaveState()
        {
            return null;
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
        }
    }
}
