/*
 * Builds a messenger image message from parsed message properties. It uses the "image" asset
 * reference, an optional "character" asset reference and the "zoom-enabled" flag.
 */
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Messages;

namespace ZALVITIX.GraphicNovel.IO
{
    public class MessengerImageMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        public MessengerImageMessageJsonDeserializer(
            IJsonDeserializer<ITrigger> triggerDeserializer,
            IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup)
                : base(triggerDeserializer, messagePropertyDeserializerGroup)
        {
        }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null)
        {
            var characterProp = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("character")) as AssetReferenceMessageProperty;
            var overrideNameProp = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("character-override-name")) as LocalizedTextMessageProperty;
            var imageProp = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("image")) as AssetReferenceMessageProperty;
            var zoomProp = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("zoom-enabled")) as BoolMessageProperty;

            // The character is optional: with no suitable "character" property, the
            // null-conditional passes null instead of an asset id. The image and zoom-enabled
            // properties have no such guard, so both must be present with the expected types.
            return new MessengerImageMessage(id, imageProp.GetAssetID, characterProp?.GetAssetID, zoomProp.Value, trigger);
        }
    }
}
