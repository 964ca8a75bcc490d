/*
 * Builds an AchievementMarkerMarkerCondition from one condition JSON object, using the id, target
 * id and comparator parsed by the base class and reading "value" here as a string.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class AchievementMarkerMarkerConditionJsonDeserializer : BaseConditionJsonDeserializer<bool>
    {
        private System.Func<string, IMarker> _getMarker;

        public AchievementMarkerMarkerConditionJsonDeserializer(System.Func<string, IMarker> getMarker)
        {
            _getMarker = getMarker;
        }

        protected override ICondition CreateCondition(JToken json, CommonConditionData data)
        {
            string value = json.Value<string>("value");
            // The marker lookup delegate is never called here; it is only passed on to the
            // condition.
            ICondition condition = new AchievementMarkerMarkerCondition(data.ID, data.TargetID, data.ComparatorType, _getMarker, value);
            return condition;
        }
    }
}
