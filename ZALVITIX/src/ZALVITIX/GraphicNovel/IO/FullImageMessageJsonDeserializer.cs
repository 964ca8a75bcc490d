/*
 * Builds a full-screen image message from parsed message properties. It takes the asset reference
 * whose usage is "image" and passes its asset id getter, the marker lookup and the trigger to
 * FullImageMessage.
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
    public class FullImageMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        private readonly Func<string, IMarker> _getMarker;

        public FullImageMessageJsonDeserializer(
            IJsonDeserializer<ITrigger> triggerDeserializer,
            IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup,
            Func<string, IMarker> getMarker)
                : base(triggerDeserializer, messagePropertyDeserializerGroup)
        {
            _getMarker = getMarker;
        }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messages, ITrigger trigger = null)
        {
            // Only the first property whose usage is "image" is used, and it must be an
            // AssetReferenceMessageProperty. Later ones with that usage are ignored.
            var assetProp = messages.FirstOrDefault(mp => mp.Usage.Equals("image")) as AssetReferenceMessageProperty;
            return new FullImageMessage(id, assetProp.GetAssetID, _getMarker, null, trigger);
        }
    }
}
