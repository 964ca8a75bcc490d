/*
 * First-run state. On entry it refreshes book save states through BookSaveStateController. When
 * that promise resolves with the remote save-state count, it runs the book store state's
 * initialization and chains that promise. The saved data holds only this state's name, and
 * restoring reads nothing back.
 */
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.GraphicNovelClient.SaveState;
using ZALVITIX.Core.SaveState;
using RSG;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class FirstTimeState : IGameStateMachineState, ISaveable, ILoadable
    {
        readonly IGameStateMachineState _inGameState;
        readonly IGameStateMachineState _bookStoreState;
        readonly BookSaveStateController _bookSaveStateController;

        public FirstTimeState(IGameStateMachineState inGameState, IGameStateMachineState bookStoreState, BookSaveStateController bookSaveStateController)
        {
            _inGameState = inGameState;
            _bookStoreState = bookStoreState;
            _bookSaveStateController = bookSaveStateController;
        }

        public string Name
        {
            get
            {
                return "States.FirstTime";
            }
        }

        public bool IsValidStartState
        {
            get
            {
                return true;
            }
        }

        public IPromise InitStateAsync()
        {
            // Then chains the returned promise, so InitStateAsync resolves only after the book
            // store state has initialized. If the refresh rejects, the callback is skipped and the
            // rejection passes through.
            return _bookSaveStateController.RefreshBookSaveStatesAsync()
            .Then(remoteSaveStateCount => HandleRemoteSaveStateRefreshAsync(remoteSaveStateCount));
        }

        public void OnLeaveApplication()
        {
        }

        public ISaveStateItem GetSaveState()
        {
            return new GameStateMachineSaveState()
            {
                SavedEntityID = Name
            };
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
        }

        IPromise HandleRemoteSaveStateRefreshAsync(int remoteSaveStateCount)
        {
            // Delegates fully to the book store state, so entering this state ends with the book
            // store open.
            return _bookStoreState.InitStateAsync();
        }
    }
}
