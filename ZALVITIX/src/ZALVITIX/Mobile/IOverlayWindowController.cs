/*
 * Manages overlay windows by string ID: it registers prefabs, shows and hides windows, updates
 * their properties and toggles their gray overlays. It tracks the current window, raises events
 * for the first window shown, the last window hidden and changes of current window, and handles
 * back navigation itself.
 */
using System;
using UnityEngine;

namespace ZALVITIX.Mobile
{
    public interface IOverlayWindowController : IBackwardsNavigator
    {
        event Action FirstWindowShown;
        event Action LastWindowHidden;

        event Action<string, string> CurrentWindowChanged;

        void ShowWindow( string windowID, IWindowProperties properties = null, bool animated = true );
        void HideWindow( string windowID, bool animated = true );

        IOverlayWindow CurrentWindow { get; }
        bool IsShowingWindow { get; }

        void UpdateWindowProperties( string windowID, IWindowProperties properties );

        void HideAllWindows();

        void RegisterWindowPrefab( GameObject prefab, string windowID = null );

        bool HasWindow( string windowID );

        void SetWindowGrayOverlayActive( string windowID, bool value );
    }
}
