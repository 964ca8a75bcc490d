/*
 * Turns a message JSON into an image message from three properties found by usage ("image",
 * "title" and "confirm"), plus the marker lookup given at construction.
 */
using System;
using System.Linq;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json;

namespace ZALVITIX.Core.IO
{
    public class ImageMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        /// <summary>
        /// Marker lookup by ID, passed unchanged to every ImageMessage this deserializer creates.
        /// </summary>
        readonly Func<string, IMarker> _getMarker;

        public ImageMessageJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup, Func<string, IMarker> getMarker) 
            : base(triggerDeserializer, messagePropertyDeserializerGroup)
        {
            _getMarker = getMarker;
        }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null)
        {
            // All three properties are required with these exact types, since each is dereferenced
            // when the message is built; a property of another type makes the cast give null.
            AssetReferenceMessageProperty image             = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("image"))   as AssetReferenceMessageProperty;
                LocalizedTextMessageProperty title          = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("title"))   as LocalizedTextMessageProperty;
                LocalizedTextMessageProperty confirmText    = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("confirm")) as LocalizedTextMessageProperty;
            // Two of the constructor arguments are always null here.
            return new ImageMessage(
                id,
                image.GetAssetID,
                null,
                title.GetLocalizedText,
                confirmText.GetLocalizedText,
                _getMarker,
                null, 
                trigger
            );
        }
    }
}
