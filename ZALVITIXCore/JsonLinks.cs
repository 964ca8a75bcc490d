// ZALVITIX.Core.Json is Json.NET under the maker's namespace; only some of its enums, interfaces
// and attributes are in this project. The rest (JToken, JObject, JArray, JsonSchema, JsonConvert,
// ...) is the Newtonsoft.Json package, joined here for every file of the project.
global using JToken = Newtonsoft.Json.Linq.JToken;
global using JObject = Newtonsoft.Json.Linq.JObject;
global using JArray = Newtonsoft.Json.Linq.JArray;
global using JsonConvert = Newtonsoft.Json.JsonConvert;
global using JsonSchema = Newtonsoft.Json.Schema.JsonSchema;
global using ValidationEventArgs = Newtonsoft.Json.Schema.ValidationEventArgs;
global using JsonContract = Newtonsoft.Json.Serialization.JsonContract;
global using AddingNewEventArgs = System.ComponentModel.AddingNewEventArgs;
global using PropertyChangingEventArgs = System.ComponentModel.PropertyChangingEventArgs;
global using NotifyCollectionChangedEventArgs = System.Collections.Specialized.NotifyCollectionChangedEventArgs;
global using static Newtonsoft.Json.Linq.Extensions;
global using static Newtonsoft.Json.Schema.Extensions;
global using static ZALVITIX.Core.Json.FormattingLink;

namespace ZALVITIX.Core.Json.Linq { }
namespace ZALVITIX.Core.Json.Schema { }

namespace ZALVITIX.Core.Json
{
    // The maker's Formatting enum (GamebookEngine_20.cs) passed where Json.NET takes its own.
    internal static class FormattingLink
    {
        public static string ToString(this JToken token, Formatting formatting)
        {
            return token.ToString((Newtonsoft.Json.Formatting)formatting);
        }
    }
}
