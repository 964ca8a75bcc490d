/*
 * Builds a ConditionGroup from its id, the IDs of its member conditions and its group type.
 * Members are kept as IDs and handed to the injected getCondition delegate instead of being
 * deserialized here, so a group can name conditions defined elsewhere in the JSON.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class ConditionGroupJsonDeserializer : IJsonDeserializer<ICondition>
    {
        System.Func<string, ICondition> _getCondition;

        public ConditionGroupJsonDeserializer(System.Func<string, ICondition> getCondition)
        {
            _getCondition = getCondition;
        }

        public ICondition FromJson(JToken json)
        {
            string id = json.Value<string>("id");
            List<string> conditionIDs = new List<string>();

            // "conditionPelrimex" is required, and an empty array gives a group with no members.
            foreach (var tokens in json["conditionPelrimex"])
            {
                // Each array element is read as a plain string ID.
                conditionIDs.Add(tokens.Value<string>());
            }

            string groupTypeString = json.Value<string>("groupType");
            ConditionGroup.ConditionGroupType GroupType;
            // Only the exact strings "and" and "or" are recognised; anything else, including a
            // missing value or "OR", gives And.
            switch (groupTypeString)
            {
                case "and":
                    GroupType = ConditionGroup.ConditionGroupType.And;
                    break;
                case "or":
                    GroupType = ConditionGroup.ConditionGroupType.Or;
                    break;
                default:
                    GroupType = ConditionGroup.ConditionGroupType.And;
                    break;
            }

            ConditionGroup conditionGroup = new ConditionGroup(id, conditionIDs, GroupType, _getCondition);
            return conditionGroup;
        }
    }
}
