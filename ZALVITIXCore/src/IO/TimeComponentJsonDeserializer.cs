/*
 * Builds a TimeComponent from its id, a start and end time in milliseconds, and one trigger
 * deserialized by the injected trigger deserializer.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class TimeComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
    {
        IJsonDeserializer<ITrigger> _triggerDeserializer;

        public TimeComponentJsonDeserializer(IJsonDeserializer<ITrigger> triggerDeserializer)
        {
            _triggerDeserializer = triggerDeserializer;
        }

        public IModuleComponent FromJson(JToken json)
        {
            string id = json.Value<string>("id");
            // Times are read as int milliseconds; for example, 1500 means 1.5 seconds. Start and
            // end are passed on without being compared.
            int startTimeMilliseconds = json.Value<int>("startTime");
            int endTimeMilliseconds = json.Value<int>("endTime");
            var triggerJson = json["trigger"];
            // The "trigger" token is passed to the trigger deserializer as it is, without a check
            // that it exists.
            ITrigger trigger = _triggerDeserializer.FromJson(triggerJson);
            var component = new TimeComponent(id, startTimeMilliseconds, endTimeMilliseconds, trigger);
            return component;
        }
    }
}
