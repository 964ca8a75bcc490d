/*
 * Builds a messenger dialogue message by pairing the "message" localized text with the "character"
 * asset reference. The marker lookup and optional reading speed getter come from the protected
 * fields of the TextMessageJsonDeserializer base.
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
    public class MessengerDialogueMessageJsonDeserializer : TextMessageJsonDeserializer
    {
        public MessengerDialogueMessageJsonDeserializer(
            IJsonDeserializer<ITrigger> triggerDeserializer,
            IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup,
            Func<string, IMarker> getMarker,
            Func<float> getReadingSpeed = null)
                : base(triggerDeserializer, messagePropertyDeserializerGroup, getMarker, getReadingSpeed)
        {
        }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messages, ITrigger trigger = null)
        {
            // Each lookup takes the first property with that usage. The as cast yields null when
            // that property has a different type.
            var textProp = messages.FirstOrDefault(mp => mp.Usage.Equals("message")) as LocalizedTextMessageProperty;
            var characterProp = messages.FirstOrDefault(mp => mp.Usage.Equals("character")) as AssetReferenceMessageProperty;
            var overrideNameProp = messages.FirstOrDefault(mp => mp.Usage.Equals("character-override-name")) as LocalizedTextMessageProperty;

            // _getReadingSpeed may be null, since its constructor parameter defaults to null, and
            // is passed along as is.
            return new MessengerDialogueMessage(id, textProp.GetLocalizedText, characterProp.GetAssetID, _getMarker, _getReadingSpeed, trigger);
        }
    }
}
