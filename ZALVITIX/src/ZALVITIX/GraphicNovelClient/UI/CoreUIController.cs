/*
 * Coordinates two overlay window controllers, one for full screens and one for popups, and keeps
 * an app bar in step with whichever window is on top. The constructor registers every prefab from
 * the settings with its controller, fills a table from window ID to app bar state, and subscribes
 * to both controllers' change events, so each show or hide recomputes the app bar. Public calls
 * forward by window ID to the matching controller. Back navigation and the top-window lookup both
 * give popups priority over screens, and LastScreenHidden fires when the screen controller goes
 * from some window to none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZALVITIX.Core;
using ZALVITIX.Core.UI;
using ZALVITIX.Mobile;
using ZALVITIX.GraphicNovelClient.Services;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class CoreUIController : IBackwardsNavigator
    {
        /// <summary>
        /// Screens and popups use separate controllers, so a popup can sit above a screen while
        /// each controller tracks its own current window.
        /// </summary>
        private readonly IOverlayWindowController      _screenController;
        private readonly IOverlayWindowController      _popupController;
        private readonly AppBarUIController            _appBarUIController;

        private          List<GameObject>              _screenPrefabs;
        private          List<GameObject>              _popupPrefabs;
        /// <summary>
        /// Maps window ID to app bar state; filled once in the constructor and read in
        /// UpdateAppBarUI. A top window with no entry leaves the app bar as it is.
        /// </summary>
        private          Dictionary<string, AppBarState> _windowAppBarStates;

        // Events
        public event Action<string> LastScreenHidden;

        // Public Interface
        // ---------------

        public bool IsPremiumChoiceActive { private get; set; }
        public bool IsChapterEndActive { private get; set; }

        public IOverlayWindow CurrentScreen { get { return _screenController.CurrentWindow; } }
        public IOverlayWindow CurrentPopup { get { return _popupController.CurrentWindow; } }

        public CoreUIController(CoreUIController.Settings settings,
                                IOverlayWindowController screenController,
                                IOverlayWindowController popupController,
                                AppBarUIController appBarUIController)
        {
            _screenController    = screenController;
            _popupController     = popupController;
            _appBarUIController  = appBarUIController;

            // Settings must be non-null with both lists non-null, or construction fails with a
            // NullReferenceException here or in RegisterPrefabs.
            _screenPrefabs = settings.ScreenPrefabs;
            _popupPrefabs = settings.PopupPrefabs;

            _windowAppBarStates = new Dictionary<string, AppBarState>();

            // Registration happens in the constructor, before any caller can reach the show
            // methods.
            RegisterPrefabs();
            RegisterWindowAppBarStates();

            // Both controllers trigger an app bar refresh; the lambdas discard the window IDs
            // because UpdateAppBarUI reads the current windows itself.
            _screenController.CurrentWindowChanged += (previousWindow, newWindow) => {
                UpdateAppBarUI();
            };
            _popupController.CurrentWindowChanged += (previousWindow, newWindow) => {
                UpdateAppBarUI();
            };
            // Subscribed after the app bar lambda, so on the screen controller the app bar is
            // already updated when LastScreenHidden is raised.
            _screenController.CurrentWindowChanged += CheckIfLastScreenHidden;
        }

        // Screens
        // -------

        /// <summary>
        /// Display a single screen and hide all the other ones.
        /// If windowProperties is null, default arguments will be used instead.
        /// </summary>
        public void ShowScreen(string windowID,
                               IWindowProperties windowProperties = null,
                               bool setGrayOverlay = false)
        {
            _screenController.ShowWindow(windowID, windowProperties);
            // Only turns the overlay on; passing false leaves any overlay already set on that
            // screen unchanged.
            if (setGrayOverlay)
                _screenController.SetWindowGrayOverlayActive(windowID, true);
        }
        
        public void SetScreenGrayOverlayActive(string windowID, bool value) 
        {
            _screenController.SetWindowGrayOverlayActive(windowID, value);
        }
        public void SetPopupGrayOverlayActive(string windowID, bool value) 
        {
            _popupController.SetWindowGrayOverlayActive(windowID, value);
        }

        /// <summary>
        /// Display a single popup and hide all the other ones.
        /// If windowProperties is null, default arguments will be used instead.
        /// </summary>
        public void ShowPopup(string windowID,
                              IWindowProperties windowProperties = null)
        {
            _popupController.ShowWindow(windowID, windowProperties);
        }

        /// <summary>
        /// Hide the currently displayed screen. Could enable it again
        /// by calling ShowScreen.
        /// </summary>
        public void HideScreen(string windowID)
        {
            _screenController.HideWindow(windowID);
        }

        /// <summary>
        /// Hide the currently displayed popup. Could enable it again
        /// by calling ShowPopup.
        /// </summary>
        public void HidePopup(string windowID)
        {
            _popupController.HideWindow(windowID);
        }

        /// <summary>
        /// Hide both the currently displayed popup and currently displayed screen.
        /// Could enable them again by calling ShowScreen/ShowPopup.
        /// </summary>
        public void HideAllWindows()
        {
            _popupController.HideAllWindows();
            _screenController.HideAllWindows();
        }

        /// <summary>
        /// Hide the currently displayed popup and leave screens up
        /// </summary>
        public void HideAllPopups()
        {
            _popupController.HideAllWindows();
        }

        /// <summary>
        /// Update the properties of the currently displayed screen.
        /// </summary>
        public void UpdateScreen(string windowID, IWindowProperties windowProperties)
        {
            _screenController.UpdateWindowProperties(windowID, windowProperties);
        }

        /// <summary>
        /// Update the properties of the currently displayed popup.
        /// </summary>
        public void UpdatePopup(string windowID, IWindowProperties windowProperties)
        {
            _popupController.UpdateWindowProperties(windowID, windowProperties);
        }

        /// <summary>
        /// Attempt to navigate back in the stack of shown windows, going first through
        /// popups, then screens.
        /// </summary>
        /// <returns>Whether it was posible or not to navigate backwards</returns>
        public bool TryNavigateBackwards()
        {
            // Popups are tried first, and screens only when no popup could go back; false means
            // neither controller moved.
            bool success = false;
            if (_popupController.TryNavigateBackwards())
                success = true;
            else if (_screenController.TryNavigateBackwards())
                success = true;

            return success;
        }

        // Implementation
        // --------------

        private void RegisterPrefabs()
        {
            foreach (var prefab in _screenPrefabs)
            {
                _screenController.RegisterWindowPrefab(prefab);
            }
            foreach (var prefab in _popupPrefabs)
            {
                _popupController.RegisterWindowPrefab(prefab);
            }
        }

        private void RegisterWindowAppBarStates()
        {
            // Each ID here must equal a window's WindowID for its state to apply; for example
            // Popups.ChapterEnd matches ChapterEndPopupUI, so showing that popup sets
            // AppBarState.ChapterEnd.
            RegisterAppBarStateForWindow("Screens.BookLoading",   AppBarState.Disabled      );
            RegisterAppBarStateForWindow("Screens.BookStore",     AppBarState.BookStore     );
            RegisterAppBarStateForWindow("Screens.Shop",          AppBarState.Shop          );
            RegisterAppBarStateForWindow("Popups.BookStoreRestart", AppBarState.Book          );
            RegisterAppBarStateForWindow("Popups.ChapterSelection", AppBarState.Book          );
            RegisterAppBarStateForWindow("Popups.IAPResult",        AppBarState.Shop          );
            RegisterAppBarStateForWindow("Popups.OutOfKeys",        AppBarState.OutOfKeys     );
            RegisterAppBarStateForWindow("Popups.OutOfDiamonds",    AppBarState.OutOfDiamonds );
            RegisterAppBarStateForWindow("Popups.ChapterEnd",       AppBarState.ChapterEnd    );
            RegisterAppBarStateForWindow("Popups.ChapterReward",    AppBarState.ChapterReward );
            RegisterAppBarStateForWindow("Popups.ConfirmationDialog",    AppBarState.PopupDefault     );
            RegisterAppBarStateForWindow("Popups.Settings",    AppBarState.SecondaryScreen     );
            RegisterAppBarStateForWindow("Popups.ConfirmCurrency",    AppBarState.PopupKeepCurrency     );
        }

        private void RegisterAppBarStateForWindow(string windowID, AppBarState state)
        {
            // The indexer overwrites, so registering an ID twice keeps the last state.
            _windowAppBarStates[windowID] = state;
        }

        private void CheckDependencies(CoreUIController.Settings settings)
        {
            if (settings == null)    throw new ArgumentNullException("settings");
        }

        private void ShowBookLoadingScreenImmediate()
        {
            _screenController.ShowWindow("Screens.BookLoading", new BookLoadingScreenProperties(), false);
        }

        private void UpdateAppBarUI()
        {
            var topWindow = GetTopWindow();

            if (topWindow != null)
            {
                AppBarState nextAppBarState;
                // Example: with the ChapterReward popup open over the BookStore screen, the popup
                // wins and the state becomes ChapterReward; an unregistered top window keeps the
                // previous state.
                if (_windowAppBarStates.TryGetValue(topWindow.WindowID, out nextAppBarState))
                {
                    _appBarUIController.SetState(nextAppBarState);
                }
            }
            else
            {
                // No window is open on either controller, so the app bar falls back to an in-game
                // state.
                ShowAppBarInGameUI();
            }
        }

        private void ShowAppBarInGameUI()
        {
            // IsPremiumChoiceActive is read only here, when no window is open; changing it does
            // not refresh the bar until the next window change.
            if (this.IsPremiumChoiceActive)
            {
                _appBarUIController.SetState(AppBarState.PremiumChoice);
            }
            else
            {
                _appBarUIController.SetState(AppBarState.InGame);
            }
        }

        private IOverlayWindow GetTopWindow()
        {
            if (_popupController.CurrentWindow != null)
            {
                return _popupController.CurrentWindow;
            }
            else if (_screenController.CurrentWindow != null)
            {
                return _screenController.CurrentWindow;
            }

            return null;
        }

        private void CheckIfLastScreenHidden(string previousWindowID, string newWindowID)
        {
            // Fires only on a transition from a window to none, such as hiding the last screen;
            // switching between screens, or a change on an already empty controller, does not fire
            // it.
            if (!string.IsNullOrEmpty(previousWindowID) && string.IsNullOrEmpty(newWindowID))
            {
                if (LastScreenHidden != null)
                {
                    LastScreenHidden(previousWindowID);
                }
            }
        }

        // Classes
        // -------

        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Prefabs registered with the screen controller at construction; the list must not be
            /// null.
            /// </summary>
            public List<GameObject> ScreenPrefabs;
            public List<GameObject> PopupPrefabs;
        }
    }
}
