/*
 * Builds an AchievementMarkerValueCondition from condition JSON, reading "value" as a bool and
 * passing the marker lookup delegate through uncalled.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class AchievementMarkerValueConditionJsonDeserializer : BaseConditionJsonDeserializer<bool>
    {
        private System.Func<string, IMarker> _getMarker;

        public AchievementMarkerValueConditionJsonDeserializer(System.Func<string, IMarker> getMarker)
        {
            _getMarker = getMarker;
        }

        protected override ICondition CreateCondition(JToken json, CommonConditionData data)
        {
            bool value = json.Value<bool>("value");
            // This condition takes no comparator argument, so the comparator the base class parsed
            // is not passed on.
            ICondition condition = new AchievementMarkerValueCondition(data.ID, data.TargetID, _getMarker, value);
            return condition;
        }
    }
}
