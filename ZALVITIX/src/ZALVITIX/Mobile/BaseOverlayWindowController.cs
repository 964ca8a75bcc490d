using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Mobile
{
    /// <summary>
    /// Manage overlay windows ("Windows") that exists outside your normal UI hierarchy. 
	/// 
    /// Specify a WindowContainerParent and a RaycastBlocker in the inspector.
    /// Add a Canvas component to the WindowContainerParent.
    /// Set the RaycastBlocker under the WindowContainerParent.
    /// Set the RaycastBlocker's RectTransform stretch all.
    /// 
    /// The WindowContainerParent should be on top of all normal UI. Use the Canvas component to manage the GameObject's render order. 
    /// The RaycastBlocker will block any raycasts or events being routed to the normal UI hierarchy.
    /// 
    /// Specify your Windows in the prefabs list.
    /// </summary>
    public abstract class BaseOverlayWindowController : IOverlayWindowController, IBackwardsNavigator
    {

        /// <summary>
        /// Invoked when the first window is shown, after none are visible
        /// </summary>
        public event Action FirstWindowShown;

        /// <summary>
        /// Invoked when the last window is hidden, after one or more are visible
        /// </summary>
        public event Action LastWindowHidden;

        /// <summary>
        /// Invoked when CurrentWindow has changed.
        /// </summary>
        public event Action<string /* previousWindow */, string /* newWindow */> CurrentWindowChanged;

		/// <summary>
		/// True if any windows are visible.
		/// </summary>
        public abstract bool IsShowingWindow { get; }

		/// <summary>
		/// The most recently interacted window.
		/// </summary>
        public abstract IOverlayWindow CurrentWindow { get; }

        private Transform _windowContainer;
        private GameObject _raycastBlocker;
        private Dictionary<string /* WindowID */, IOverlayWindow> _registeredWindows;
        /// <summary>
        /// Counts window transitions in progress. The raycast blocker stays active while this is
        /// above zero.
        /// </summary>
        private int _currentTransitioningCount;

		[Serializable]
		public class Settings
		{
			public Transform WindowContainer;
			public GameObject RaycastBlocker;
		}

        public BaseOverlayWindowController(Settings settings) 
        {
            _registeredWindows = new Dictionary<string, IOverlayWindow>();

            CheckDependencies(settings);

			_windowContainer = settings.WindowContainer;
			_raycastBlocker = settings.RaycastBlocker;
			// Starts inactive until the first transition begins. Unlike SetRaycastBlockerActive,
			// this throws if the blocker is null.
			_raycastBlocker.SetActive(false);
        }

		/// <summary>
		/// Immediately hides all windows.
		/// </summary>
		public abstract void HideAllWindows();

        public void ShowWindow(string windowID, IWindowProperties properties = null, bool animated = true)
        {
            if (!HasWindow(windowID))
            {
                Debug.LogError($"{GetType()} cannot show window: does not have a registered window for ID {windowID}");
                return;
            }

            // Compared after the call so FirstWindowShown fires only on the change from no visible
            // windows to at least one.
            var wasShowingWindow = IsShowingWindow;

            ShowWindow(_registeredWindows[windowID], properties, animated);

            if (IsShowingWindow && !wasShowingWindow)
            {
                OnFirstWindowShown();
            }
        }

        public void HideWindow(string windowID, bool animated = true)
        {
            if (!HasWindow(windowID))
            {
                Debug.LogError($"{GetType()} cannot hide window: does not have a registered window for ID {windowID}");
                return;
            }
       
            var previousIsShowing = IsShowingWindow;
            var window = _registeredWindows[windowID];
            HideWindow(window, animated);

            if (previousIsShowing && !IsShowingWindow)
            {
                OnLastWindowHidden();
            }
        }

		/// <summary>
		/// Used to update properties of a Window before or while it's showing.
		///
		/// Not guaranteed to cause the window to refresh.
		/// </summary>
		public void UpdateWindowProperties(string windowID, IWindowProperties properties)
		{
			if (!HasWindow(windowID))
			{
				Debug.LogError($"{GetType()} cannot update window properties: does not have a registered window for ID {windowID}");
				return;
			}

			var window = _registeredWindows[windowID];
            window.UpdateWindowProperties(properties);
		}

        /// <summary>
        /// Creates an instance of the input prefab GameObject and registers it using the WindowID specified in the window's OverlayWindowBase component.
        /// 
        /// Will overwrite the registered window by ID if the window has the same ID.
        /// </summary>
        public void RegisterWindowPrefab(GameObject prefab, string windowID = null)
        {
            // The instance is created before the ID check, so a rejected duplicate is still
            // instantiated and left subscribed to transition events.
            var instance = UnityEngine.Object.Instantiate(prefab, _windowContainer);
            var window = instance.GetComponent<IOverlayWindow>();
            if (window == null)
            {
                Debug.LogError($"{GetType()} unable to register window prefab {prefab} due to missing {typeof(IOverlayWindow)} component");
                return;
            }

            window.TransitionStarted += Window_TransitionStarted;
            window.TransitionFinished += Window_TransitionFinished;
            window.TransitionInterrupted += Window_TransitionInterrupted;
            window.VisibilityChanged += () => OnWindowVisibilityChanged(window);

            // An explicit non-empty windowID overrides the ID declared on the window component.
            var id = window.WindowID;
            if (!string.IsNullOrEmpty(windowID))
            {
                id = windowID;
            }

            // The first registration for an ID wins; later ones are only logged.
            if (!HasWindow(id))
            {
                _registeredWindows.Add(id, window);
            }
            else
            {
                Debug.LogError($"{GetType()} already has a window registered for ID {id}"); 
            }
        }

        public void SetWindowGrayOverlayActive(string windowID, bool value)
        {
            if (!HasWindow(windowID))
            {
                Debug.LogError($"{GetType()} cannot set gray overlay: does not have a registered window for ID {windowID}");
                return;
            }

            _registeredWindows[windowID].SetGrayOverlayActive(value);
        }

        public bool HasWindow(string windowID)
        {
            // Null or empty IDs are never registered, so they always report false.
            if (String.IsNullOrEmpty(windowID))
            {
                return false;
            }

            return _registeredWindows.ContainsKey(windowID);
        }

        protected abstract void ShowWindow(IOverlayWindow window, IWindowProperties properties = null, bool animated = true);
 
        protected abstract void HideWindow(IOverlayWindow window, bool animated = true);

		protected virtual void OnWindowVisibilityChanged(IOverlayWindow window)
		{

		}

		protected void OnCurrentWindowChanged(string previousWindowID, string newWindowID)
		{
			if (CurrentWindowChanged != null)
			{
				CurrentWindowChanged(previousWindowID, newWindowID);
			}
		}

        private void OnFirstWindowShown()
        {
            if (FirstWindowShown != null)
            {
                FirstWindowShown();
            }
        }

        private void OnLastWindowHidden()
        {
            if (LastWindowHidden != null)
            {
                LastWindowHidden();
            }
        }

        private void SetRaycastBlockerActive(bool active)
        {
            if (_raycastBlocker != null)
            {
                _raycastBlocker.SetActive(active);
            }
        }

		/// <summary>
		/// For traversing back through the UI hierarchy when a hardware back button is pressed on Android.
		///
		/// Also used for implementing the "Go Back", "Go Home", or "Close"/"Close and Navigate Back" button behaviors.
		/// </summary>
		/// <returns>True if the controller has performed a 'back' action. False, if no 'back' action is available or performed.</returns>
		public abstract bool TryNavigateBackwards();

        private void Window_TransitionStarted()
        {
            _currentTransitioningCount++;
            SetRaycastBlockerActive(true);
        }

        private void Window_TransitionFinished()
        {
            DecrementTransitioningCount();
        }

        private void Window_TransitionInterrupted()
        {
            DecrementTransitioningCount();
        }

        private void DecrementTransitioningCount()
        {
            // Each finished or interrupted transition must match one started transition, otherwise
            // the count drifts and the blocker state becomes wrong.
            _currentTransitioningCount--;
            if (_currentTransitioningCount == 0)
            {
                SetRaycastBlockerActive(false);
            }
            if (_currentTransitioningCount < 0)
            {
				Debug.LogError($"Invalid window transition count in {GetType()}: {_currentTransitioningCount}");
            }
        }

		private void CheckDependencies(BaseOverlayWindowController.Settings settings)
		{
			if (settings == null)
			{
				throw new ArgumentNullException(nameof(settings));
			}

			// Only the container is required. A missing RaycastBlocker still fails in the
			// constructor's SetActive call.
			if (settings.WindowContainer == null)
			{
				throw new MissingReferenceException($"{GetType()} requires a window container transform in its {nameof(settings)}");
			}
		}
    }
}
