/*
 * Reads a choice component's id, deserializes each entry of "options" in order through the
 * injected option deserializer, and passes the raw JSON to the subclass for its own fields.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Options;

namespace ZALVITIX.Core.IO
{
    public abstract class BaseChoiceComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
    {
        IJsonDeserializer<IOption> _optionDeserializer;

        protected BaseChoiceComponentJsonDeserializer(IJsonDeserializer<IOption> optionDeserializer)
        {
            _optionDeserializer = optionDeserializer;
        }

        public IModuleComponent FromJson(JToken json)
        {
            string id = json.Value<string>("id");
            List<IOption> options = new List<IOption>();
            // "options" is required. Null results from the option deserializer are added as they
            // are, unlike asset properties, which are filtered.
            JToken optionsJsonArray = json["options"];
            foreach (var optionsJson in optionsJsonArray)
            {
                options.Add(_optionDeserializer.FromJson(optionsJson));
            }
            return CreateComponent(id, options, json);
        }

        protected abstract IModuleComponent CreateComponent(string id, IEnumerable<IOption> options, JToken json);
    }
}
