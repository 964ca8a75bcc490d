/*
 * Blocking text message with no extra data; its text, markers and reading-speed duration all come
 * from TextMessage.
 */
using System;
using ZALVITIX.Core.Components;

namespace ZALVITIX.Core.Messages
{
    public class TutorialMessage : TextMessage
    {
        public TutorialMessage(string id, Func<string> getLocalizedText, Func<float> getReadingSpeed, 
            Func<string, IMarker> getMarker, ITrigger trigger = null) : base(id, getLocalizedText, getReadingSpeed, getMarker, trigger)
        {
        }
    }
}
