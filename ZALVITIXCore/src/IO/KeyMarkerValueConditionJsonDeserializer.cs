/*
 * Builds a key marker condition that compares against a boolean read from the marker value key.
 * The id, target id and comparator come from the CommonConditionData passed in by the base
 * deserializer.
 */
using System;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class KeyMarkerValueConditionJsonDeserializer : BaseConditionJsonDeserializer<bool> {
        private readonly Func<string, IMarker> _getMarker;

        public KeyMarkerValueConditionJsonDeserializer(Func<string, IMarker> getMarker) {
            _getMarker = getMarker;
        }

        protected override ICondition CreateCondition(JToken json, CommonConditionData data) {
            var bValue = json.Value<bool>(Keys.Json.Marker.Value);

            return new KeyMarkerValueCondition(data.ID, data.TargetID, data.ComparatorType, _getMarker, bValue);
        }
    }
}
