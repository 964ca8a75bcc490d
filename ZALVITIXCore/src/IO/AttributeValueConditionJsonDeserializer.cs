/*
 * Builds an AttributeValueCondition from condition JSON, with id, target id and comparator from
 * the base class, "value" read as an int, and the marker lookup delegate passed through uncalled.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class AttributeValueConditionJsonDeserializer : BaseConditionJsonDeserializer<int>
    {
        private System.Func<string, IMarker> _getMarker;

        public AttributeValueConditionJsonDeserializer(System.Func<string, IMarker> getMarker)
        {
            _getMarker = getMarker;
        }

        protected override ICondition CreateCondition(JToken json, CommonConditionData data)
        {
            int value = json.Value<int>("value");
            ICondition condition = new AttributeValueCondition(data.ID, data.TargetID, data.ComparatorType, _getMarker, value);
            return condition;
        }
    }
}
