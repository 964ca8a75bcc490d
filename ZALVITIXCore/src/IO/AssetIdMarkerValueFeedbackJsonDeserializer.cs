/*
 * Builds an asset-id value feedback from a feedback JSON object's id, target marker id and value,
 * and passes on the marker lookup and gamebook callbacks given at construction. The value is read
 * as a string, as in the marker variant.
 */
using System;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class AssetIdMarkerValueFeedbackJsonDeserializer : IJsonDeserializer<IFeedback> {
        private readonly Func<string, IMarker> _getMarker;
        private readonly GamebookCallbacks _callbacks;

        public AssetIdMarkerValueFeedbackJsonDeserializer(Func<string, IMarker> getMarker, GamebookCallbacks callbacks) {
            _getMarker = getMarker;
            _callbacks = callbacks;
        }

        public IFeedback FromJson(JToken json) {
            string id = json.Value<string>(Keys.Json.ID);
            string targetId = json.Value<string>(Keys.Json.Feedback.TargetId);
            string value = json.Value<string>(Keys.Json.Feedback.Value);

            return new AssetIdMarkerValueFeedback(id, targetId, _getMarker, _callbacks, value);
        }
    }
}
