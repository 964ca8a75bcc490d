/*
 * Combines two collaborators behind one interface. Registration state, Register and Deregister go
 * to the registration controller. Permission checks, clearing and scheduling go to the native
 * notification controller. Clearing and scheduling first check the native system permission;
 * without it they log a warning and do nothing, so a request made before permission is granted is
 * dropped, not queued.
 */
using UnityEngine;

namespace ZALVITIX.Mobile.PushNotifications
{
	public class PushNotificationController : INotificationController, IPushNotificationRegistrationController
	{
        public PushNotificationController(INotificationController nativeNotificationController,
                                          IPushNotificationRegistrationController adminBackendRegistrationController)
		{
            _adminBackendRegistrationController = adminBackendRegistrationController;
            _nativeNotificationController = nativeNotificationController;
        }

        /// <summary>
        /// Reflects the backend registration controller, not the native one.
        /// </summary>
        public bool IsRegistered
        {
			get
			{
                return _adminBackendRegistrationController.IsRegistered;
			}
        }

        public bool IsSystemPermissionGranted
        {
			get
			{
                return _nativeNotificationController.IsSystemPermissionGranted;
			}
        }

        public void Register()
		{
			_adminBackendRegistrationController.Register();
		}

        public void Deregister()
		{
			_adminBackendRegistrationController.Deregister();
		}

        public void ClearNotification(PushNotificationType notificationType)
        {
            if (IsSystemPermissionGranted)
            {
                _nativeNotificationController.ClearNotification(notificationType);
            }
            else
            {
                Debug.LogWarningFormat("{0}: Trying to clear notifications when system permissions are not granted",
                                GetType().Name);
            }
        }
        
        /// <summary>
        /// Nothing is stored when permission is missing; the caller must schedule again once
        /// permission is granted.
        /// </summary>
        public void ScheduleNotification(LocalNotificationData notification)
        {
            if (IsSystemPermissionGranted)
            {
                _nativeNotificationController.ScheduleNotification(notification);
            }
            else
            {
                Debug.LogWarningFormat("{0}: Trying to schedule notifications when system permissions are not granted",
                                GetType().Name);
            }
        }

        private readonly INotificationController _nativeNotificationController;
        private readonly IPushNotificationRegistrationController _adminBackendRegistrationController;
	}
}
