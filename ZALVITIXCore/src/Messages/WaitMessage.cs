/*
 * Text message whose Duration is a set wait time by default, or the reading time of its text once
 * skipping is turned on. Both the wait time and the skip flag can change after construction, and
 * notification data is carried as given.
 */
using System;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;

namespace ZALVITIX.Core.Messages
{
    public class WaitMessage : TextMessage
    {
        private float _duration;
        private bool _shouldSkipWaitDuration;

        public override float Duration
        {
            get
            {
                // Example: with _duration 5 and skipping on, a four-word text at speed 120 yields
                // 2 instead of 5.
                return _shouldSkipWaitDuration ? CalculateDurationForText(Text) : _duration;
            }
        }

        public NotificationData NotificationData { get; private set; }

        public WaitMessage(string id, Func<string> getLocalizedText, float duration, Func<float> getReadingSpeed, Func<string, IMarker> getMarker, NotificationData notificationData = null, ITrigger trigger = null) : base(id, getLocalizedText, getReadingSpeed, getMarker, trigger)
        {
            _duration = duration;
            NotificationData = notificationData;
        }

        public void SetSkipWaitDuration(bool skipWaitDuration)
        {
            _shouldSkipWaitDuration = skipWaitDuration;
        }

        public void SetWaitDuration(float duration)
        {
            _duration = duration;
        }

    }
}
