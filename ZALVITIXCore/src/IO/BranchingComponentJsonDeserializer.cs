/*
 * Builds a BranchingComponent from its id and each entry of "triggers", deserialized in order by
 * the injected trigger deserializer.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class BranchingComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
    {
        IJsonDeserializer<ITrigger> _triggerDeserializer;

        public BranchingComponentJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer)
        {
            _triggerDeserializer = triggerDeserializer;
        }

        public IModuleComponent FromJson(JToken json)
        {
            string id = json.Value<string>("id");
            List<ITrigger> triggers = new List<ITrigger>();
            // "triggers" is required, and null results from the trigger deserializer are kept in
            // the list.
            JToken triggerJsonArray = json["triggers"];
            foreach (var triggerJson in triggerJsonArray)
            {
                triggers.Add(_triggerDeserializer.FromJson(triggerJson));
            }
            var component = new BranchingComponent(id, triggers);
            return component;
        }
    }
}
