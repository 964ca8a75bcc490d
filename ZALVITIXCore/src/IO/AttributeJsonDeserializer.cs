/*
 * Builds an integer attribute marker from JSON with its bounds, current value and a lower-cased
 * title, or a null title when the key is absent.
 */
using ZALVITIX.Core.Json.Linq;

// ReSharper disable once CheckNamespace
namespace ZALVITIX.Core.IO {
    public class AttributeJsonDeserializer : IJsonDeserializer<IMarker> {
        public IMarker FromJson(JToken json) {
            var id = json.Value<string>(Keys.Json.ID);
            var minValue = json.Value<int>(Keys.Json.Marker.MinValue);
            var maxValue = json.Value<int>(Keys.Json.Marker.MaxValue);
            var value = json.Value<int>(Keys.Json.Marker.Value);
            var title = json.Value<string>(Keys.Json.Title)?.ToLower();

            // Equal bounds mean no limit: min 0 and max 0 become int.MinValue and int.MaxValue,
            // giving the attribute the widest int range.
            if(minValue == maxValue) {
                minValue = int.MinValue;
                maxValue = int.MaxValue;
            }

            var attribute = new Attribute(id, title, minValue, maxValue, value);

            return attribute;
        }
    }
}
