/*
 * Two controllers built on BaseOverlayWindowController decide how overlay windows share the
 * screen. The single variant keeps one current window and hides it before showing another. The
 * stacked variant keeps an ordered list whose last entry is the top window. Its ShowWindow and
 * HideWindow only call Show or Hide on the window. The list is reordered or trimmed afterwards in
 * OnWindowVisibilityChanged, once the window's visibility flips. Two guard flags stop the show and
 * hide updates from running inside each other, and _previousWindow is captured before each call so
 * the change notification can report both window IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Mobile
{
    public class SingleOverlayWindowController : BaseOverlayWindowController
    {
        public override bool IsShowingWindow
        {
            get
            {
                return _currentDialog != null;
            }
        }
        
        public override IOverlayWindow CurrentWindow
        {
            get
            {
                return _currentDialog;
            }
        }
        
        public SingleOverlayWindowController(BaseOverlayWindowController.Settings settings)
            : base(settings)
        {
            
        }

        public override void HideAllWindows()
        {
            if (_currentDialog != null)
            {
                HideWindow(_currentDialog);
            }
        }
        
        public override bool TryNavigateBackwards()
        {
            // Nothing to navigate backwards since there is no stack of pages in this window controller style.
            return false;
        }

        protected override void ShowWindow(IOverlayWindow window, IWindowProperties properties = null, bool animated = true)
        {
            // Hide the current dialog, since we can only have one open at a time.
            if (_currentDialog != null)
            {
                _currentDialog.Hide();
            }

            // Finally, start showing the new dialog.
            window.Show(properties, animated);
            _currentDialog = window;
        }

        protected override void HideWindow(IOverlayWindow window, bool animated = true)
        {
            window.Hide(animated);
            _currentDialog = null;
        }

        private IOverlayWindow _currentDialog;
    }
    
    
    public class StackedOverlayWindowController : BaseOverlayWindowController
    {
        public override bool IsShowingWindow
        {
            get
            {
                return _openWindows.Count > 0;
            }
        }

        public override IOverlayWindow CurrentWindow
        {
            get
            {
                // This is the top showing window, not simply the last entry. A window whose hide
                // has started is skipped, and the result is null when nothing is showing.
                var lastShowingWindowIndex = _openWindows.FindLast(w => w.IsShowing);
                return lastShowingWindowIndex;
            }
        }
        
        public StackedOverlayWindowController(BaseOverlayWindowController.Settings settings)
            : base(settings)
        {
            _openWindows = new List<IOverlayWindow>();
        }

        public override void HideAllWindows()
        {
            // Walking from the end keeps the remaining indices valid if a hide removes the top
            // entry through the visibility handler, and Clear then drops any entry still listed.
            for (var i = _openWindows.Count - 1; i >= 0; --i)
            {
                _openWindows[i].Hide();
            }
            
            _openWindows.Clear();
        }

        public override bool TryNavigateBackwards()
        {
            if (_openWindows.Count == 0)
            {
                return false;
            }
            
            var didNavigateBackwards = false;
            // Only the top entry is asked. Its own back handling wins; otherwise it is hidden if
            // the user may dismiss it. False means the caller can pass the event on.
            var topWindow = _openWindows[_openWindows.Count - 1];
            if (topWindow.TryNavigateBackwards())
            {
                didNavigateBackwards = true;
            }
            else if (topWindow.CanUserDismiss)
            {
                HideWindow(topWindow);
                didNavigateBackwards = true;
            }

            return didNavigateBackwards;
        }
        
        protected override void ShowWindow(IOverlayWindow window, 
                                           IWindowProperties properties = null, 
                                           bool animated = true)
        {
            if (window == null)
            {
                Debug.LogError(string.Format("Null {0} in {1}.{2}()",
                                             typeof(IOverlayWindow),
                                             this.GetType(),
                                             "ShowWindow"));
                return;
            }
            
            // A window that is already showing keeps its place in the stack; only non-null
            // properties are forwarded to it.
            if (window.IsShowing)
            {
                if (properties != null)
                {
                    UpdateWindowProperties(window.WindowID, properties);
                }
                return;
            }
            
            // Track the previous window so we can properly send out the ui window page change event.
            _previousWindow = CurrentWindow;

            // The window is not added to the list here; that happens in UpdateStackForShowWindow
            // when its visibility change arrives.
            window.Show(properties, animated);
        }

        protected override void HideWindow(IOverlayWindow window, bool animated = true)
        {
            if (!_openWindows.Contains(window))
            {
                return;
            }

            if (window == null)
            {
                Debug.LogError(string.Format("Null {0} in {1}.{2}()",
                                             typeof(IOverlayWindow),
                                             this.GetType(),
                                             "HideWindow"));
                return;
            }
            
            // Track the previous window so we can properly send out the ui window page change event.
            _previousWindow = CurrentWindow;

            // A showing window is removed later by its hide visibility change. One already hidden
            // beneath the top fires no such change, so it is removed directly.
            if (window.IsShowing)
            {
                window.Hide(animated);
            }
            else
            {
                _openWindows.Remove(window);
            }
        }

        protected override void OnWindowVisibilityChanged(IOverlayWindow window)
        {
            if (window.IsShowing)
            {
                UpdateStackForShowWindow(window);
            }
            else
            {
                UpdateStackForHideWindow(window);
            }

            // Reports the ID captured before the call and the ID of the new top showing window,
            // using null when either is absent.
            OnCurrentWindowChanged(previousWindowID: _previousWindow != null ? _previousWindow.WindowID : null,
                                   newWindowID: CurrentWindow != null ? CurrentWindow.WindowID : null);
        }

        private void UpdateStackForShowWindow(IOverlayWindow window)
        {
            // This returns when the restore of the next window is started from inside a hide
            // update; that window is already last in the list.
            if (_isUpdatingForHideWindow)
            {
                return;
            }
            
            // Example: with [A, B] open, showing C hides A and B but keeps them, giving [A, B, C].
            // The flag makes UpdateStackForHideWindow return early for those hides, so the list is
            // not changed while the foreach walks it.
            _isUpdatingForShowWindow = true;

            // We will hide all windows in the stack when they are no longer visible.
            if (_openWindows.Count > 0)
            {
                foreach (var otherWindow in _openWindows)
                {
                    if (otherWindow != window)
                    {
                        otherWindow.Hide();
                    }
                }
            }
            
            // Regardless, we will put the just shown window at the end of the window stack.
            if (_openWindows.Contains(window))
            {
                BringWindowToFront(window);
            }
            else
            {
                _openWindows.Add(window);
            }

            _isUpdatingForShowWindow = false;
        }
        
        private void UpdateStackForHideWindow(IOverlayWindow window)
        {
            if (_isUpdatingForShowWindow)
            {
                return;
            }
            
            _isUpdatingForHideWindow = true;

            // We remove the hidden window from the stack and we check if the hidden window was the one
            // on top of the stack. If so, we have to restore the next window on top of the stack.
            var hiddenWindowIndex = _openWindows.LastIndexOf(window);
            // Example: hiding C from [A, B, C] removes index 2, which was the top, so B is
            // restored and becomes visible. Hiding A instead would only remove index 0.
            var hiddenWindowWasOnTop = hiddenWindowIndex == _openWindows.Count - 1;

            _openWindows.RemoveAt(hiddenWindowIndex);

            if (hiddenWindowWasOnTop)
            {
                if (_openWindows.Count > 0)
                {
                    var topWindow = _openWindows[_openWindows.Count - 1];
                    topWindow.Restore();
                }
            }
            
            _isUpdatingForHideWindow = false;
        }

        private void BringWindowToFront(IOverlayWindow window)
        {
            if (!_openWindows.Contains(window))
            {
                return;
            }
            
            // Shifts every later entry down by one and puts the window last: [A, B, C] with A
            // gives [B, C, A].
            var windowIndex = _openWindows.IndexOf(window);
            var openWindowsCapacity = _openWindows.Count;

            if (windowIndex == openWindowsCapacity - 1)
            {
                return;
            }
            
            for (var i = windowIndex; i < openWindowsCapacity - 1; ++i)
            {
                _openWindows[i] = _openWindows[i + 1];
            }
            
            _openWindows[openWindowsCapacity - 1] = window;
        }

        /// <summary>
        /// Open windows ordered from bottom to top. Entries below the top stay listed while hidden
        /// so they can be restored.
        /// </summary>
        private readonly List<IOverlayWindow> _openWindows;
        private bool _isUpdatingForHideWindow;
        private bool _isUpdatingForShowWindow;
        /// <summary>
        /// Set before each show or hide so OnWindowVisibilityChanged can report which window was
        /// current beforehand.
        /// </summary>
        private IOverlayWindow _previousWindow;
    }
}
