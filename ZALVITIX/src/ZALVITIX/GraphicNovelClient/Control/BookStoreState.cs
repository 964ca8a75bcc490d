/*
 * Game state machine state for the book store that also saves and restores which book's details
 * were open. RestoreFromSaveState stores a book ID, and InitStateAsync passes it to the book store
 * controller and then clears it, so a restored ID affects only the next entry into this state.
 */
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovelClient.SaveState;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class BookStoreState : IGameStateMachineState, ISaveable, ILoadable
    {
        readonly BookStoreController _bookStoreController;
        string _loadedBookID;

        public BookStoreState(BookStoreController bookStoreController)
        {
            _bookStoreController = bookStoreController;
        }

        public string Name
        {
            get
            {
                return "States.BookStore";
            }
        }

        public bool IsValidStartState
        {
            get
            {
                return true;
            }
        }

        public RSG.IPromise InitStateAsync()
        {
            // Receives null when no save state was restored or the restored ID was already used by
            // an earlier entry.
            _bookStoreController.OpenBookStore(_loadedBookID);
            _loadedBookID = null;
            return RSG.Promise.Resolved();
        }

        public void OnLeaveApplication()
        {
        }

        public ISaveStateItem GetSaveState()
        {
            return new GameStateMachineSaveState()
            {
                SavedEntityID = Name,
                CurrentBookID = _bookStoreController.CurrentDetailBook?.ID
            };
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            var gameStateMachineSaveState = saveState as GameStateMachineSaveState;
            // Rejects save states of another type or ones saved under a different state name. The
            // error is logged and _loadedBookID keeps its previous value.
            if (gameStateMachineSaveState == null || gameStateMachineSaveState.SavedEntityID != Name)
            {
                UnityEngine.Debug.LogErrorFormat("Invalid save state in {0}: {1}", GetType(), saveState);
                return;
            }

            _loadedBookID = gameStateMachineSaveState.CurrentBookID;
        }
    }
}
