// Stand-in for the device's local-notification service, an Android plugin (outside code): keeps
// what is scheduled and cancelled, which a test reads through Pending, Cancelled and
// CancelAllCount.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Mobile.External
{
    public static class LocalNotification
    {
        public enum NotificationExecuteMode
        {
            Inexact = 0,
            Exact = 1,
            ExactAndAllowWhileIdle = 2
        }

        /// <summary>One scheduled notification, as the device holds it.</summary>
        public sealed class Scheduled
        {
            public int Id;
            public DateTime DueUtc;
            public string Title;
            public string Message;
            public Color BackgroundColor;
            public bool Sound;
            public bool Vibrate;
            public bool Lights;
            public string BigIcon;
            public NotificationExecuteMode ExecuteMode;
        }

        private static readonly List<Scheduled> _pending = new List<Scheduled>();
        private static readonly List<int> _cancelled = new List<int>();

        /// <summary>Notifications the device still holds, in the order they were sent.</summary>
        public static IList<Scheduled> Pending { get { return _pending.AsReadOnly(); } }

        /// <summary>Every ID cancelled one by one, in order.</summary>
        public static IList<int> Cancelled { get { return _cancelled.AsReadOnly(); } }

        public static int CancelAllCount { get; private set; }

        /// <summary>Forgets everything (a fresh device).</summary>
        public static void Clear()
        {
            _pending.Clear();
            _cancelled.Clear();
            CancelAllCount = 0;
        }

        /// <summary>Schedules a notification delaySeconds from now; one with the same ID is replaced.</summary>
        public static void SendNotification(int id, long delaySeconds, string title, string message, Color bgColor,
            bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
        {
            _pending.RemoveAll(n => n.Id == id);
            _pending.Add(new Scheduled
            {
                Id = id,
                DueUtc = DateTime.UtcNow.AddSeconds(delaySeconds),
                Title = title,
                Message = message,
                BackgroundColor = bgColor,
                Sound = sound,
                Vibrate = vibrate,
                Lights = lights,
                BigIcon = bigIcon,
                ExecuteMode = executeMode
            });
        }

        public static void CancelNotification(int id)
        {
            _cancelled.Add(id);
            _pending.RemoveAll(n => n.Id == id);
        }

        public static void CancelAllNotifications()
        {
            CancelAllCount++;
            _pending.Clear();
        }
    }
}
