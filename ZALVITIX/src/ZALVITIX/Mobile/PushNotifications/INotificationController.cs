using UnityEngine;

namespace ZALVITIX.Mobile.PushNotifications
{
    /// <summary>
    /// Interface for notification controllers
    /// Notification controllers Handle UI and Notification scheduling
    /// </summary>
    public interface INotificationController : IPushNotificationRegistrationController
    {
        /// <summary>
        /// A property here, unlike the method of the same name on
        /// ZALVITIX.Mobile.INotificationController.
        /// </summary>
        bool IsSystemPermissionGranted { get; }

        /// <summary>
        /// Accepts All to clear both remote and local notifications.
        /// </summary>
        void ClearNotification( PushNotificationType notificationType );

        /// <summary>
        /// Schecdule the notification
        /// </summary>
        /// <param name="notification">Notification.</param>
        void ScheduleNotification( LocalNotificationData notification );
    }
}
