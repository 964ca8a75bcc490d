/*
 * Tracks which game state the client is in and persists it across sessions. The constructor starts
 * in the book store state, and Init replaces that with the state stored under a prefs key, when it
 * can be found by name, before initializing it. If the restored state is not a valid start state,
 * Init falls back to the book store. The OnEnter methods switch states later, and
 * OnLeaveApplication writes the current state's save data as JSON.
 */
using ZALVITIX.Core.Client;
using ZALVITIX.Core.SaveState;
using RSG;
using System.Collections.Generic;
using UnityEngine;
namespace ZALVITIX.GraphicNovelClient.Control
{
    public class GameStateMachine
    {
        const string _currentStatePlayerPrefsKey = "ZALVITIX.GraphicNovelClient.Control.GameStateMachine.CurrentState";
        readonly IGameStateMachineState _inGameState;
        readonly IGameStateMachineState _bookStoreState;
        readonly IGameStateMachineState _loadingState;
        readonly IGameStateMachineState _firstTimeState;
        /// <summary>
        /// States that LoadSavedState can look up by Name; only the in-game, book store and loading
        /// states are added.
        /// </summary>
        readonly List<IGameStateMachineState> _states;
        public GameStateMachine(IGameStateMachineState inGameState, IGameStateMachineState bookStoreState, IGameStateMachineState loadingState, IGameStateMachineState firstTimeState)
        {
            this._inGameState = inGameState;
            this._bookStoreState = bookStoreState;
            this._loadingState = loadingState;
            this._firstTimeState = firstTimeState;
            _states = new List<IGameStateMachineState>();
            _states.Add(_inGameState);
            _states.Add(_bookStoreState);
            _states.Add(_loadingState);
            // Default used when no saved state exists or its saved ID matches no listed state.
            CurrentState = _bookStoreState;
        }

        public IGameStateMachineState CurrentState { get; private set; }

        public void Init()
        {
            LoadSavedState();
            // A restored state such as the loading state reports false here, so it is swapped for
            // the book store before being initialized.
            if (!CurrentState.IsValidStartState)
            {
                CurrentState = _bookStoreState;
            }

            // Failures are only logged; CurrentState stays set even if its initialization is
            // rejected.
            CurrentState.InitStateAsync().Done(
                () => Debug.Log("Done initializing state: " + CurrentState.Name),
                ex => Debug.LogErrorFormat("{0} encountered error initializing current state {1}: {2}", GetType(), CurrentState.Name, ex));
        }

        public void OnLeaveApplication()
        {
            // The state is saved before it is told the application is leaving.
            SaveCurrentState();
            CurrentState.OnLeaveApplication();
        }

        /**
         * State transitions
         */
        public void OnEnterBookStore()
        {
            CurrentState = _bookStoreState;
        }
        public void OnEnterInGame()
        {
            CurrentState = _inGameState;
        }

        public void OnEnterLoading()
        {
            CurrentState = _loadingState;
        }

        public void OnEnterDebugKillApp()
        {
            // A fresh instance each time, not in _states, so a saved state with its name cannot be
            // looked up on the next load.
            CurrentState = new DebugKillAppState();
        }

        private void LoadSavedState()
        {
            if (VersionedPlayerPrefs.HasKey(_currentStatePlayerPrefsKey))
            {
                string jsonData = VersionedPlayerPrefs.GetString(_currentStatePlayerPrefsKey);
                SaveState.GameStateMachineSaveState saveState = JsonUtility.FromJson<SaveState.GameStateMachineSaveState>(jsonData);

                IGameStateMachineState state = GetState(saveState.SavedEntityID);
                if (state != null)
                {
                    CurrentState = state;
                    // The state only takes over the saved data after it has become CurrentState.
                    CurrentState.RestoreFromSaveState(saveState);
                }
            }
        }

        private void SaveCurrentState()
        {
            ISaveStateItem saveState = CurrentState.GetSaveState();
            if (saveState == null)
            {
                // Nothing is written, so whatever was saved earlier under the key stays in place.
                return;
            }

            string jsonData = JsonUtility.ToJson(saveState);
            VersionedPlayerPrefs.SetString(_currentStatePlayerPrefsKey, jsonData);
            VersionedPlayerPrefs.Save();
        }

        private IGameStateMachineState GetState(string name)
        {
            // Returns the first state whose Name equals the saved ID, or null when none matches.
            return _states.Find(s => s.Name == name);
        }
    }
}
