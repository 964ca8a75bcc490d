using UnityEngine;
using System;
using RSG;

namespace ZALVITIX.Mobile
{
    /// <summary>
    /// Base for an overlay window whose shown state, content canvas group and transition animator
    /// move together. T is the properties type the window accepts. Show and Hide do nothing when
    /// already in the requested state.
    /// </summary>
    public abstract class OverlayWindowBase<T> : MonoBehaviour, IOverlayWindow, IBackwardsNavigator where T : class, IWindowProperties
    {
        [SerializeField] protected CanvasGroup _contentCanvasGroup;

        [SerializeField] private WindowTransitionAnimator _transitionAnimator;

        protected T WindowProperties { get; private set; }

		public bool IsShowing
		{
			get
			{
				return _isShowing;
			}
			private set
			{
				// VisibilityChanged fires only on a real change, so repeated sets to the same
				// value raise no event.
				bool wasShowingBeforeSet = _isShowing;
				_isShowing = value;
				if (wasShowingBeforeSet != _isShowing)
				{
					OnVisibilityChanged();
				}
			}
		}

        /// <summary>
        /// Whether or not this window can be dismissed by the user through non-server requested actions. Example of when this
        /// might be true are if a dialog was shot in response to an error from initializing there game. We do not want to 
        /// allow users to interact with the game in this state, so we disallow dismissing this dialog.
        /// </summary>
        public virtual bool CanUserDismiss
        {
            get
            {
                return false;
            }
        }

        public abstract string WindowID { get; }

        public event Action TransitionStarted;
        public event Action TransitionFinished;
        public event Action TransitionInterrupted;
        public event Action VisibilityChanged;

        public void Awake()
        {
            // Make sure that dialog is hidden until we tell it to be shown.
            _transitionAnimator.HideAsync(animated: false).Done();
            // Content starts non-interactable and fully transparent. It becomes interactable only
            // after a show transition finishes.
            SetContentInteractable(false);
            SetContentVisible(false);
        }

        public void Show(IWindowProperties windowProperties = null, bool animated = true)
        {
            if (IsShowing)
            {
                return;
            }

            // IsShowing must be set before UpdateWindowProperties, which rejects updates while the
            // window is not showing. Setting it also raises VisibilityChanged, which a stacked
            // controller reacts to before the transition starts.
            IsShowing = true;
            UpdateWindowProperties(windowProperties);
            // Last sibling draws on top among the window's siblings, so the newly shown window
            // covers the others.
            transform.SetAsLastSibling();

            OnShow();

            if (_transitionAnimator != null)
            {
                OnTransitionStarted();
                _transitionAnimator.ShowAsync(animated)
                                   .Done(OnTransitionFinished,
                                         ex => OnTransitionInterrupted());
            }
            else
            {
                Debug.LogError(String.Format("There is no transition animator configured for {0} with ID {1}", 
                                             this.GetType(), 
                                             this.WindowID));
            }
        }

        public void Hide(bool animated = true)
        {
            if (!IsShowing)
            {
                return;
            }

            // Clearing IsShowing first means a transition that finishes later hides the content
            // instead of enabling input.
            IsShowing = false;
            SetContentInteractable(false); // We want to disallow any interactions after calling hide on the window.
            // First sibling draws beneath its siblings, so a window that is hiding ends up behind
            // the others.
            transform.SetAsFirstSibling();

            OnHide();

            if (_transitionAnimator != null)
            {
                OnTransitionStarted();
                _transitionAnimator.HideAsync(animated)
                                   .Done(OnTransitionFinished,
                                         ex => OnTransitionInterrupted());
            }
            else
            {
                Debug.LogError(String.Format("There is no transition animator configured for {0} with ID {1}", 
                                             this.GetType(), 
                                             this.WindowID));
            }
        }

        public void Restore(bool animated = true)
        {
            // Passing null keeps the properties the window already holds. OnPropertiesUpdated
            // still runs if those are non-null.
            Show(null, animated); 
        }

        public void UpdateWindowProperties(IWindowProperties windowProperties)
        {
            if (!IsShowing)
            {
                Debug.LogError(String.Format("{0} with ID {1} cannot update window properties since it is not showing", 
                                             this.GetType(),
                                             this.WindowID));
                return;
            }

            // Null leaves the stored properties unchanged. A value of the wrong type is logged and
            // ignored, and the old properties stay in place.
            if (windowProperties != null)
            {
                if (windowProperties is T)
                {
                    WindowProperties = windowProperties as T;
                }
                else
                {
                    Debug.LogError(string.Format("{0}.{1}() requires a window properties argument of type {2}",
                                                 GetType(), "Show", typeof(T)));
                }
            }

            // This runs for both new and previously stored properties, so a re-show without
            // arguments refreshes the view again.
            if (WindowProperties != null)
            {
                OnPropertiesUpdated();
            }
        }

        /// <summary>
        /// This function enables the backwards navigation button in most mobile games. Example are iPhone's back button,
        /// Or Android's `back` button.
        /// </summary>
        /// <returns>Whether or not the back event should bubbled up the hierarchy. For most general windows, this will return false.</returns>
        public virtual bool TryNavigateBackwards()
        {
            return false;
        }

        public virtual void SetGrayOverlayActive(bool value)
        {
            
        }

		protected virtual void OnShow()
		{
			
		}

		protected virtual void OnHide()
		{
			
		}
        
		protected virtual void OnPropertiesUpdated()
		{
			
		}

        private void OnTransitionStarted()
        {
            if (TransitionStarted != null)
            {
                TransitionStarted();
            }
        }

        private void OnTransitionFinished()
        {
            // Interactivity is decided when the transition finishes, from the state at that
            // moment. If a Hide came in during a show animation, this takes the hidden branch.
            if (IsShowing)
            {
                SetContentInteractable(true);
            }
            else
            {
                SetContentVisible(false); // We don't want to allow for other things (like the top bar) to be interacted with when the content is hidden.
            }

            if (TransitionFinished != null)
            {
                TransitionFinished();
            }
        }

        private void OnTransitionInterrupted()
        {
            if (TransitionInterrupted != null)
            {
                TransitionInterrupted();
            }
        }

		private void OnVisibilityChanged()
		{
			if (VisibilityChanged != null)
			{
				VisibilityChanged();
			}
		}
        
        private void SetContentInteractable(bool interactable)
        {
            _contentCanvasGroup.interactable = interactable;
            // Turning off blocksRaycasts as well lets touches pass through to whatever lies behind
            // a window that is not interactable.
            _contentCanvasGroup.blocksRaycasts = interactable;
        }
        
        private void SetContentVisible(bool visible)
        {
            _contentCanvasGroup.alpha = visible ? 1 : 0;
        }
        
        private bool _isShowing;

        private float _clickTime;

    }
}
