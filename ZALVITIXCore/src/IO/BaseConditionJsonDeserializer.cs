/*
 * Reads the fields every condition kind shares into CommonConditionData, turning the "comparator"
 * operator string into a ComparatorType. The subclass's CreateCondition then reads the
 * kind-specific "value" and builds the condition.
 */
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public abstract class BaseConditionJsonDeserializer<T> : IJsonDeserializer<ICondition>
    {
        /// <summary>
        /// A struct, so each subclass receives its own copy of the parsed fields.
        /// </summary>
        protected struct CommonConditionData
        {
            public string ID;
            public string Type;
            public string TargetID;
            public ComparatorType ComparatorType;
        }

        protected abstract ICondition CreateCondition(JToken json, CommonConditionData data);

        public ICondition FromJson(JToken json)
        {
            CommonConditionData data = new CommonConditionData
            {
                ID = json.Value<string>("id"),
                Type = json.Value<string>("type"),
                TargetID = json.Value<string>("targetId"),
            };

            string comparator = json.Value<string>("comparator");
            data.ComparatorType = ComparatorType.GetFromOperatorString(comparator);
            return CreateCondition(json, data);
        }
    }
}
