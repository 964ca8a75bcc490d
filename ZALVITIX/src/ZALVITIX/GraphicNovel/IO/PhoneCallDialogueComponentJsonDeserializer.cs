/*
 * Builds a phone call dialogue component from JSON. It first finds the first trigger of type
 * "module-end" to use as the component's end trigger. It then deserializes each entry of
 * "messages" and appends it to the component.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Components;

namespace ZALVITIX.GraphicNovel.IO
{
    public class PhoneCallDialogueComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
    {
        private readonly IJsonDeserializer<ITrigger> _triggerDeserializer;
        private readonly IJsonDeserializer<IMessage> _messageDeserializer;

        public PhoneCallDialogueComponentJsonDeserializer(
            IJsonDeserializer<ITrigger> triggerDeserializer,
            IJsonDeserializer<IMessage> messageDeserializer)
        {
            _triggerDeserializer = triggerDeserializer;
            _messageDeserializer = messageDeserializer;
        }

        public IModuleComponent FromJson(JToken json)
        {
            var id = json.Value<string>("id");
            var triggers = json.Value<JArray>("triggers");

            var endTrigger = ReadEndTrigger(json);

            var component = new PhoneCallDialogueComponent(id, endTrigger);
            // Messages are added in array order, and "messages" must be present. Whatever the
            // message deserializer returns goes to AddMessage without a null check.
            foreach (var messageToken in json["messages"])
            {
                var message = _messageDeserializer.FromJson(messageToken);
                component.AddMessage(message);
            }
            return component;
        }

        private ITrigger ReadEndTrigger(JToken json)
        {
            var triggers = json.Value<JArray>("triggers");
            // The "triggers" array must be present. Only the first "module-end" trigger is
            // deserialized and the rest are skipped. If there is none, the component gets a null
            // end trigger.
            foreach (var triggerToken in triggers)
            {
                var type = triggerToken.Value<string>("type");
                if (type == "module-end")
                    return _triggerDeserializer.FromJson(triggerToken);
            }
            return null;
        }
    }
}
