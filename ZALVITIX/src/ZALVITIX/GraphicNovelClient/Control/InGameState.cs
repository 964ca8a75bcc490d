/*
 * Game state for reading a book. It saves the book of the current chapter and, on the next start,
 * resumes that book or falls back to the default book. The saved book ID is held from
 * RestoreFromSaveState until InitStateAsync uses it.
 */
using ZALVITIX.Core.SaveState;
using ZALVITIX.GraphicNovelClient.SaveState;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class InGameState : IGameStateMachineState
    {
        private readonly BookStoreController _bookStoreController;
        private readonly ChapterInGameController _chapterInGameController;

        /// <summary>
        /// Set only by RestoreFromSaveState and cleared once used, so a later InitStateAsync starts
        /// the default book.
        /// </summary>
        private string _loadedBookID;

        public InGameState(BookStoreController bookStoreController, ChapterInGameController chapterInGameController)
        {
            _bookStoreController = bookStoreController;
            _chapterInGameController = chapterInGameController;
        }

        public string Name { get { return "States.InGame"; } }

        public bool IsValidStartState { get { return true; } }

        public IPromise InitStateAsync()
        {
            // A null or empty saved ID, for example one saved when no chapter was open, leads to
            // StartDefaultBook.
            if (!string.IsNullOrEmpty(_loadedBookID))
            {
                _bookStoreController.ResumeBook(_loadedBookID);
                _loadedBookID = null;
            }
            else
            {
                _bookStoreController.StartDefaultBook();
            }
            // The promise is already resolved, since both book calls are made synchronously before
            // it returns.
            return Promise.Resolved();
        }

        public void OnLeaveApplication()
        {
            // Tell chapter controller to save current chapter state
            _chapterInGameController.SaveCurrentChapterState();
        }

        public ISaveStateItem GetSaveState()
        {
            string currentBookID = null;
            if (_chapterInGameController.CurrentChapter != null)
            {
                // Left null when no chapter is open, so the save records no book.
                currentBookID = _chapterInGameController.CurrentChapter.Book.ID;
            }
            var result = new GameStateMachineSaveState();
            result.SavedEntityID = this.Name;
            result.CurrentBookID = currentBookID;
            return result;
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            GameStateMachineSaveState stateMachineSaveState = saveState as GameStateMachineSaveState;
            // Rejects data that is not this type or was saved under another state's name, leaving
            // _loadedBookID unchanged.
            if (stateMachineSaveState == null ||
                (stateMachineSaveState.SavedEntityID != this.Name))
            {
                Debug.LogErrorFormat("Invalid save state in {0}: {1}", GetType(), saveState);
                return;
            }
            _loadedBookID = stateMachineSaveState.CurrentBookID;
        }
    }
}
