/*
 * Text message with a title that, unlike the other text messages, does not block. Title comes
 * straight from its delegate, without the marker injection applied to Text.
 */
using System;
using ZALVITIX.Core.Components;

namespace ZALVITIX.Core.Messages
{
    public class NotificationMessage : TextMessage
    {
        private readonly Func<string> _getLocalizedTitle;
        public override bool IsBlockingMessage => false;
        public string Title => _getLocalizedTitle();

        public NotificationMessage(string id, Func<string> getLocalizedText, Func<float> getReadingSpeed, Func<string> getLocalizedTitle, 
            Func<string, IMarker> getMarker, ITrigger trigger = null) : base(id, getLocalizedText, getReadingSpeed, getMarker, trigger)
        {
            _getLocalizedTitle = getLocalizedTitle;
        }
    }
}
