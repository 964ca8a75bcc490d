/*
 * Builds an AssetIdMarkerMarkerCondition from condition JSON, with id, target id and comparator
 * from the base class, "value" read as a string, and the marker lookup delegate passed through
 * uncalled.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class AssetIdMarkerMarkerConditionJsonDeserializer : BaseConditionJsonDeserializer<int>
    {
        private System.Func<string, IMarker> _getMarker;

        public AssetIdMarkerMarkerConditionJsonDeserializer(System.Func<string, IMarker> getMarker)
        {
            _getMarker = getMarker;
        }

        protected override ICondition CreateCondition(JToken json, CommonConditionData data)
        {
            string value = json.Value<string>("value");
            ICondition condition = new AssetIdMarkerMarkerCondition(data.ID, data.TargetID, data.ComparatorType, _getMarker, value);
            return condition;
        }
    }
}
