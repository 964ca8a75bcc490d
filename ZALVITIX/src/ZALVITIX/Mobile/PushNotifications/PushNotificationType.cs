/*
 * Selects remote, local or all push notifications.
 */
using ZALVITIX.GraphicNovelClient.UI;
using UnityEngine;

namespace ZALVITIX.Mobile.PushNotifications
{
    public enum PushNotificationType
    {
        Remote,
        Local,
        All
    }
}
