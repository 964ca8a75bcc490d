/*
 * Plain blocking text message with no extra data; all of its text, marker and duration behaviour
 * comes from TextMessage.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;

namespace ZALVITIX.Core.Messages
{
    public class NarrativeMessage : TextMessage
    {
        public NarrativeMessage(string id, Func<string> getLocalizedText, Func<float> getReadingSpeed,
            Func<string, IMarker> getMarker, ITrigger trigger = null) : base(id, getLocalizedText, getReadingSpeed, getMarker, trigger)
        {
        }
    }
}
