/*
 * A text message that carries a localized title alongside its text.
 */
using System;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.GraphicNovel.Messages
{
    public class MessengerNotificationMessage : TextMessage
    {
        private readonly Func<string> _getLocalizedTitle;

        public MessengerNotificationMessage(string id, Func<string> getLocalizedText,
            Func<float> getReadingSpeed, Func<string> getLocalizedTitle,
            Func<string, IMarker> getMarker,
            ITrigger trigger = null)
            : base(id, getLocalizedText, getReadingSpeed, getMarker, trigger)
        {
            _getLocalizedTitle = getLocalizedTitle;
        }

        /// <summary>
        /// This message reports itself as non-blocking, unlike the image messages, which return
        /// true.
        /// </summary>
        public override bool IsBlockingMessage { get { return false; } }

        public string Title
        {
            // getLocalizedTitle must be non-null. It is first invoked here, on each read, so Title
            // always reflects the delegate's current result.
            get { return _getLocalizedTitle(); }
        }
    }
}
