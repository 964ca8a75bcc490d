/*
 * Checks every frame for the Escape key being released on Android and offers that back request to
 * each registered navigator in the order they were registered. Every navigator is asked, even
 * after one has handled the request, and UnhandledBackwardsNavigationEvent is raised only if none
 * of them report success. Dispose detaches the per-frame hook.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace ZALVITIX.Mobile
{
    public class AndroidBackwardsNavigationController : IBackwardsNavigationController, IDisposable
    {
        public event Action UnhandledBackwardsNavigationEvent;

        private List<IBackwardsNavigator> _backwardsNavigators;

        public AndroidBackwardsNavigationController()
        {
            _backwardsNavigators = new List<IBackwardsNavigator>();
            UnityRuntime.OnUpdate += Update;
        }

        public void RegisterBackwardsNavigator(IBackwardsNavigator backwardsNavigator)
        {
            _backwardsNavigators.Add(backwardsNavigator);
        }

        public void Dispose()
        {
            UnityRuntime.OnUpdate -= Update;
        }

        private void Update()
        {
            // On Android the hardware back button arrives in Unity as KeyCode.Escape.
            if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
            {
                OnRequestBackwardsNavigation();
            }
        }

        private void OnRequestBackwardsNavigation()
        {
            bool handled = false;
            // The loop does not stop at the first success, so several navigators can react to one
            // press.
            foreach (IBackwardsNavigator backwardsNavigator in _backwardsNavigators)
            {
                if (backwardsNavigator.TryNavigateBackwards())
                {
                    handled = true;
                }
            }

            if (!handled)
            {
                UnhandledBackwardsNavigationEvent ?.Invoke();
            }
        }
    }
}
