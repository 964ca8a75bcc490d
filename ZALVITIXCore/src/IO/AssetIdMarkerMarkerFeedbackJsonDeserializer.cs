/*
 * Builds an asset-id marker feedback from a feedback JSON object's id, target marker id and string
 * value, handing over the marker lookup and gamebook callbacks it was constructed with. Unlike the
 * achievement readers, it needs no current-node delegate.
 */
using System;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class AssetIdMarkerMarkerFeedbackJsonDeserializer : IJsonDeserializer<IFeedback> {
        private readonly Func<string, IMarker> _getMarker;
        private readonly GamebookCallbacks _callbacks;

        public AssetIdMarkerMarkerFeedbackJsonDeserializer(Func<string, IMarker> getMarker, GamebookCallbacks callbacks) {
            _getMarker = getMarker;
            _callbacks = callbacks;
        }

        public IFeedback FromJson(JToken json) {
            string id = json.Value<string>(Keys.Json.ID);
            string targetId = json.Value<string>(Keys.Json.Feedback.TargetId);
            string value = json.Value<string>(Keys.Json.Feedback.Value);

            return new AssetIdMarkerMarkerFeedback(id, targetId, _getMarker, _callbacks, value);
        }
    }
}
