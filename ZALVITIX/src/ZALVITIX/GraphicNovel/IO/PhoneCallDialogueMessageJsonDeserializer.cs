/*
 * Builds a phone call dialogue message from the first "message" localized text and the first
 * "character" asset reference among the parsed properties. The marker lookup and optional reading
 * speed getter come from the TextMessageJsonDeserializer base.
 */
using System;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Messages;

namespace ZALVITIX.GraphicNovel.IO
{
    public class PhoneCallDialogueMessageJsonDeserializer : TextMessageJsonDeserializer
    {
        public PhoneCallDialogueMessageJsonDeserializer(
            IJsonDeserializer<ITrigger> triggerDeserializer,
            IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup,
            Func<string, IMarker> getMarker,
            Func<float> getReadingSpeed = null)
                : base(triggerDeserializer, messagePropertyDeserializerGroup, getMarker, getReadingSpeed)
        {
        }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messages, ITrigger trigger = null)
        {
            var textProp = messages.FirstOrDefault(mp => mp.Usage.Equals("message")) as LocalizedTextMessageProperty;
            var characterProp = messages.FirstOrDefault(mp => mp.Usage.Equals("character")) as AssetReferenceMessageProperty;

            // The arguments follow the same order as the messenger dialogue message. Both
            // properties must be present with the expected types.
            return new PhoneCallDialogueMessage(id, textProp.GetLocalizedText, characterProp.GetAssetID, _getMarker, _getReadingSpeed, trigger);
        }
    }
}
