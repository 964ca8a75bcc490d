/*
 * Builds a NullModuleComponent; a null JSON token is accepted and gives a component with a null
 * id.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class NullModuleComponentJsonDeserializer : IJsonDeserializer<IModuleComponent>
    {
        public IModuleComponent FromJson(JToken json)
        {
            string id = null;
            if (json != null)
            {
                id = json.Value<string>("id");
            }

            var component = new NullModuleComponent(id);
            return component;
        }
    }
}
