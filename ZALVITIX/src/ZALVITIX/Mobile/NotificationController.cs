/*
 * Public notification controller that creates an AndroidNotificationController and forwards every
 * INotificationController call to it. The inner controller's RequestPermissionEvent is re-raised
 * as this class's own event. Each call is guarded by a null check, and a missing inner controller
 * yields false, 0 or no action.
 */
using System;

using UnityEngine;
using ZALVITIX.Core.Localization;

namespace ZALVITIX.Mobile
{
    public class NotificationController : INotificationController
    {
        /// <summary>
        /// Assigned only in the constructor, so every later call goes to the same inner instance.
        /// </summary>
        private INotificationController _nativeController;

        public NotificationController
        (
            NotificationSettings notificationSettings, 
            ILanguageSettingsController languageSettingsController,
            bool fastMode = false
        )
        {
            // The inner constructor already loads the saved IDs and cancels them, so together with
            // the cancel below, construction cancels notifications twice.
            _nativeController = new AndroidNotificationController(notificationSettings, languageSettingsController, fastMode);
            if (_nativeController != null)
            {
                _nativeController.RequestPermissionEvent += () =>
                {
                    // The null-conditional call makes the relay safe when nobody has subscribed to
                    // this class's event.
                    RequestPermissionEvent?.Invoke();
                };
            }

            CancelAllNotifications();
        }

        public event Action RequestPermissionEvent;

        public bool IsSystemPermissionGranted()
        {
            // Permission is reported as false when there is no inner controller.
            return _nativeController != null ? _nativeController.IsSystemPermissionGranted() : false;
        }

        public int GetRequestedPermissionCount()
        {
            return _nativeController != null ? _nativeController.GetRequestedPermissionCount() : 0;
        }

        public void OnRequestPermission()
        {
            if (_nativeController != null)
            {
                _nativeController.OnRequestPermission();
            }
        }

        public void OnGrantClientPermission()
        {
            if (_nativeController != null)
            {
                _nativeController.OnGrantClientPermission();
            }
        }

        public void OnApplicationPause()
        {
            if (_nativeController != null)
            {
                _nativeController.OnApplicationPause();
            }
        }

        public void OnApplicationResume()
        {
            if (_nativeController != null)
            {
                _nativeController.OnApplicationResume();
            }
        }

        public bool TryScheduleNotification(DateTime time, string text)
        {
            return _nativeController != null ? _nativeController.TryScheduleNotification(time, text) : false;
        }

        public void CancelAllNotifications()
        {
            if (_nativeController != null)
            {
                _nativeController.CancelAllNotifications();
            }
        }
    }
}
