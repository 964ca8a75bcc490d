/*
 * Builds a key marker condition whose comparison value is a string read from the marker value key.
 * The id, target id and comparator come from the CommonConditionData the base deserializer passes
 * in.
 */
using System;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO {
    public class KeyMarkerMarkerConditionJsonDeserializer : BaseConditionJsonDeserializer<bool> {
        private readonly Func<string, IMarker> _getMarker;

        public KeyMarkerMarkerConditionJsonDeserializer(Func<string, IMarker> getMarker) {
            _getMarker = getMarker;
        }

        protected override ICondition CreateCondition(JToken json, CommonConditionData data) {
            var marker = json.Value<string>(Keys.Json.Marker.Value);

            return new KeyMarkerMarkerCondition(data.ID, data.TargetID, data.ComparatorType, _getMarker, marker);
        }
    }
}
