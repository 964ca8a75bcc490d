/*
 * Builds asset properties whose value comes from the "input" object. An input of type "marker-id"
 * gives a property that reads its value from a marker; any other type gives a constant read by
 * ReadInputValue, which subclasses can override, as the color deserializer does.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class ValueInputAssetPropertyJsonDeserializer<T> : IJsonDeserializer<IAssetProperty>
    {
        System.Func<string, IMarker> _getInputMarker;

        public ValueInputAssetPropertyJsonDeserializer(System.Func<string, IMarker> getInputMarker)
        {
            _getInputMarker = getInputMarker;
        }

        public IAssetProperty FromJson(JToken json)
        {
            string id = json.Value<string>("id");
            string name = json.Value<string>("name");
            string capabilityID = json.Value<string>("capabilityId");
            JObject inputJson = json.Value<JObject>("input");
            string inputType = inputJson.Value<string>("type");
            switch (inputType)
            {
                case "marker-id":
                    string markerID = inputJson.Value<string>("value");
                    // The lambda captures markerID and calls _getInputMarker only when invoked, so
                    // the marker need not exist while the JSON is read. A marker that is not an
                    // IMarker<T> gives null.
                    return new MarkerValueInputAssetProperty<T>(
                        id, name, capabilityID, () => _getInputMarker(markerID) as IMarker<T>);
                default:
                    return new ConstantValueInputAssetProperty<T>(
                        id, name, capabilityID, ReadInputValue(inputJson));
            }
        }

        /// <summary>
        /// By default "value" is converted straight to T.
        /// </summary>
        protected virtual T ReadInputValue(JToken inputJson)
        {
            return inputJson.Value<T>("value");
        }
    }
}
