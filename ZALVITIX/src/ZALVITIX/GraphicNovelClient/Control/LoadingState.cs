/*
 * Placeholder state for loading that may not be started from. It saves only its name, so loading
 * that save makes it CurrentState for a moment before the state machine swaps it for the book
 * store.
 */
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovelClient.SaveState;
using RSG;
using System;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class LoadingState : IGameStateMachineState
    {
        public string Name { get { return "States.Loading"; } }

        /// <summary>
        /// Makes the state machine replace this state before calling InitStateAsync.
        /// </summary>
        public bool IsValidStartState { get { return false; } }

        public IPromise InitStateAsync()
        {
            // Rejects if called anyway, naming the type in the message.
            return Promise.Rejected(new Exception(string.Format("{0} is not a valid starting state", GetType())));
        }

        public void OnLeaveApplication()
        {
            // Do nothing
        }

        public ISaveStateItem GetSaveState()
        {
            // No book ID is set; only the name is saved.
            var result = new GameStateMachineSaveState();
            result.SavedEntityID = this.Name;
            return result;
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            // Do nothing
        }
    }
}
