/*
 * A TextMessage variant that passes every argument unchanged to the base constructor. It adds only
 * IIMMessageInterface and a Character property with a private setter.
 */
using System;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Assets;

namespace ZALVITIX.GraphicNovel.Messages
{
    public class MessengerNarrativeMessage : TextMessage, IIMMessageInterface
    {
        public MessengerNarrativeMessage(string id,
            Func<string> getLocalizedText,
            Func<float> getReadingSpeed,
            Func<string, IMarker> getMarker,
            ITrigger trigger = null)
            : base(id, getLocalizedText, getReadingSpeed, getMarker, trigger)
        {
        }

        public IGraphicNovelCharacter Character { get; private set; }
    }
}
