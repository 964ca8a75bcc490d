/*
 * Declares an overlay window that is itself a backwards navigator, identified by WindowID, and can
 * be shown with optional properties, hidden, restored or updated. Show, Hide and Restore animate
 * unless told not to, and transition and visibility changes arrive as events.
 */
using System;

namespace ZALVITIX.Mobile
{
	public interface IOverlayWindow : IBackwardsNavigator
	{
        string WindowID { get; }
        bool IsShowing { get; }
        bool CanUserDismiss { get; }

        event Action TransitionStarted;
        event Action TransitionFinished;
        event Action TransitionInterrupted;
        event Action VisibilityChanged;

        void Show( IWindowProperties windowProperties = null, bool animated = true );
        void Hide( bool animated = true );

        void Restore( bool animated = true );

        void UpdateWindowProperties( IWindowProperties windowProperties );

        void SetGrayOverlayActive( bool value );
	}
}
