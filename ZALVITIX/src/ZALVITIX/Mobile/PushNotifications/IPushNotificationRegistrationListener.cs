using System;
using UnityEngine;

namespace ZALVITIX.Mobile.PushNotifications
{
    /// <summary>
    /// Listener that picks up registration and deregistration requests from registration UI
    /// </summary>
    public interface IPushNotificationRegistrationListener
    {
        /// <summary>
        /// Passes the raw device token bytes; SetActive turns listening on or off.
        /// </summary>
        event Action<byte[]> GotDeviceToken;
        void SetActive( bool value );
    }
}
