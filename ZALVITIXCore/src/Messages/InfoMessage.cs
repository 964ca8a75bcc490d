/*
 * Blocking text message with a title; unlike Text, Title is returned straight from its delegate,
 * without marker values injected.
 */
using System;
using ZALVITIX.Core.Components;

namespace ZALVITIX.Core.Messages
{
    public class InfoMessage : TextMessage
    {
        private readonly Func<string> _getLocalizedTitle;
        public string Title => _getLocalizedTitle();

        public InfoMessage(string id, Func<string> getLocalizedText, Func<float> getReadingSpeed, Func<string> getLocalizedTitle, Func<string, IMarker> getMarker, ITrigger trigger = null) :
            base(id, getLocalizedText, getReadingSpeed, getMarker, trigger)
        {
            _getLocalizedTitle = getLocalizedTitle;
        }
    }
}
