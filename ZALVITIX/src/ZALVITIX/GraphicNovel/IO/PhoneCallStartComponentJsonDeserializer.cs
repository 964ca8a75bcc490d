/*
 * Wraps the options it is handed into a phone call start component. The JSON token is not read,
 * and the component's third argument is always null.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.Components;

namespace ZALVITIX.GraphicNovel.IO
{
    public class PhoneCallStartComponentJsonDeserializer : BaseChoiceComponentJsonDeserializer
    {
        public PhoneCallStartComponentJsonDeserializer(IJsonDeserializer<IOption> optionDeserializer)
            : base(optionDeserializer)
        {
        }

        protected override IModuleComponent CreateComponent(string id, IEnumerable<IOption> options, JToken json)
        {
            return new PhoneCallStartComponent(id, options, null);
        }
    }
}
