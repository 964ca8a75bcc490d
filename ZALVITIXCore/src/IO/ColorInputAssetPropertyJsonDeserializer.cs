/*
 * Reads constant color inputs as HTML color strings through ColorUtility.TryParseHtmlString;
 * "marker-id" inputs are handled by the base class and never reach this method.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
    public class ColorInputAssetPropertyJsonDeserializer : ValueInputAssetPropertyJsonDeserializer<UnityEngine.Color>
    {
        public ColorInputAssetPropertyJsonDeserializer(System.Func<string, IMarker> getInputMarker)
            : base(getInputMarker) { }

        protected override UnityEngine.Color ReadInputValue(JToken inputJson)
        {
            string htmlColor = inputJson.Value<string>("value");
            // The parse result is not checked, so the returned color is whatever the out value
            // holds afterwards.
            UnityEngine.ColorUtility.TryParseHtmlString(htmlColor, out UnityEngine.Color color);
            return color;
        }
    }
}
