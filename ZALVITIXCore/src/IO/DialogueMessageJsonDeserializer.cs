/*
 * Turns a message JSON into a dialogue line: the text, the speaking character, that character's
 * emotion, an off-screen flag and an optional override name. It also passes on the marker and
 * reading speed delegates kept by TextMessageJsonDeserializer.
 */
using System;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json;
using System.Linq;

namespace ZALVITIX.Core.IO
{
    public class DialogueMessageJsonDeserializer : TextMessageJsonDeserializer
    {
        public DialogueMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup, Func<string, IMarker> getMarker, Func<float> getReadingSpeed = null)
            : base(triggerDeserializer, messagePropertyDeserializerGroup, getMarker, getReadingSpeed)
        { }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messages, ITrigger trigger = null)
        {
            LocalizedTextMessageProperty text               = messages.FirstOrDefault(mp => mp.Usage.Equals("message"))                    as LocalizedTextMessageProperty;
                AssetReferenceMessageProperty character     = messages.FirstOrDefault(mp => mp.Usage.Equals("character"))                  as AssetReferenceMessageProperty;
                // The emotion is the first referenced asset property of the character whose type
                // is "emotion". "message", "character", this emotion and "character-off-screen"
                // are all required, since each is dereferenced when the message is built.
                ReferencedAssetProperty emotion             = character.ReferencedAssetProperties.FirstOrDefault(rap => rap.Type == "emotion");
                    // The override name is the only optional part; when it is missing, null is
                    // passed in place of its text accessor.
                    LocalizedTextMessageProperty characterOverrideName  = messages.FirstOrDefault(mp => mp.Usage.Equals("character-override-name")) as LocalizedTextMessageProperty;
                    BoolMessageProperty offScreen                       = messages.FirstOrDefault(mp => mp.Usage.Equals("character-off-screen")) as BoolMessageProperty;
            return new DialogueMessage(
                id,
                text.GetLocalizedText,
                character.GetAssetID,
                emotion.ID,
                _getMarker,
                _getReadingSpeed,
                trigger,
                offScreen.Value,
                characterOverrideName?.GetLocalizedText
            );
        }
    }
}
