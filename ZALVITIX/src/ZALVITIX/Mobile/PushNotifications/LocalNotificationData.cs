/*
 * A serializable record describing one scheduled local notification: the kind of action it
 * triggers, its text, its badge count and its fire time, all set together in the constructor.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace ZALVITIX.Mobile.PushNotifications
{
    [Serializable]
    public class LocalNotificationData
    {
        public LocalNotificationData(ActionType actionType, string message, int badgeNumber, DateTime fireDate)
        {
            Type = actionType;
            Body = message;
            BadgeNumber = badgeNumber;
            FireDate = fireDate;
        }
        
        // Serialized values have to be fields - Unity can't serialize properties
        public ActionType Type;
        public string Body;
        public int BadgeNumber;
        public DateTime FireDate;
        
        public enum ActionType { Alert, Badge };
        
        /// <summary>
        /// Maps Type to text. Alert gives "Alert" and Badge gives "Badge". Any other value, such as
        /// an out-of-range cast, gives null.
        /// </summary>
        public string Action
        {
            get
            {
                return GetActionTypeString(Type);
            }
        }
        
        private string GetActionTypeString(ActionType actionType)
        {
            switch (actionType)
            {
                case ActionType.Alert:
                    return "Alert";
                case ActionType.Badge:
                    return "Badge";
                default:
                    return null;
            }
        }
    }
}
