/*
 * Declares local notification control: permission checks and a count of permission requests, a
 * permission request event, pause and resume hooks, scheduling that reports success, and
 * cancelling all notifications.
 */
using System;

namespace ZALVITIX.Mobile
{
    public interface INotificationController
    {
        event Action RequestPermissionEvent;
        bool IsSystemPermissionGranted();
        int GetRequestedPermissionCount();
        void OnRequestPermission();
        void OnGrantClientPermission();
        void OnApplicationPause();
        void OnApplicationResume();
        bool TryScheduleNotification( DateTime time, string text );

        void CancelAllNotifications();
    }
}
