/*
 * Builds a location transition message from parsed message properties. The "location" asset
 * reference supplies the destination asset and its first "zone" referenced property. The
 * "transition" string picks the style. CreateTransition maps that string to a transition object
 * ending on the zone, and unknown names fall back to a cut.
 */
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Assets;

namespace ZALVITIX.GraphicNovel.IO
{
    public class LocationTransitionMessageJsonDeserializer : BaseMessageJsonDeserializer
    {
        /// <summary>
        /// One duration shared by the cross-fade, fade-in-out and dissolve transitions. It comes
        /// from this constant, not from the JSON.
        /// </summary>
        private const float _transitionDuration = 3f;
        /// <summary>
        /// Used twice for a pan: once for the pan itself and once for the fade-in-out transition
        /// nested inside it.
        /// </summary>
        private const float _panningDuration = 3f;

        public LocationTransitionMessageJsonDeserializer(
            IJsonDeserializer<ITrigger> triggerDeserializer,
            IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup)
                : base(triggerDeserializer, messagePropertyDeserializerGroup)
        {
        }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null)
        {
            var assetProp = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("location")) as AssetReferenceMessageProperty;
            // Only the first referenced asset property whose type is "zone" is used, and its ID
            // becomes the end zone of the transition.
            var zoneAssetRefRef = assetProp.ReferencedAssetProperties.FirstOrDefault(rap => rap.Type == "zone");
            var transitionMessageProperty = messageProperties.FirstOrDefault(mp => mp.Usage.Equals("transition")) as StringMessageProperty;
            return new LocationTransitionMessage(id, assetProp.GetAssetID, CreateTransition(transitionMessageProperty.Value, zoneAssetRefRef.ID), trigger);
        }

        private ILocationTransition CreateTransition(string typeString, string endZoneAssetPropertyID)
        {
            // Matching is exact and case-sensitive. For example, "Cut", "slide" or a null string
            // all reach the default and produce a cut.
            switch (typeString)
            {
                case "cut":
                    return new CutLocationTransition(endZoneAssetPropertyID);
                case "cross-fade":
                    return new CrossFadeLocationTransition(_transitionDuration, endZoneAssetPropertyID);
                case "fade-in-out":
                    return new FadeInOutLocationTransition(_transitionDuration, endZoneAssetPropertyID);
                case "dissolve":
                    return new DissolveLocationTransition(_transitionDuration, endZoneAssetPropertyID);
                case "pan":
                    // A pan wraps a fade-in-out transition to the same zone with the same
                    // duration.
                    return new PanLocationTransition(
                        _panningDuration,
                        endZoneAssetPropertyID,
                        new FadeInOutLocationTransition(_panningDuration, endZoneAssetPropertyID));
                default:
                    return new CutLocationTransition(endZoneAssetPropertyID);
            }
        }
    }
}
