using ZALVITIX.Core.AdventureMap;
using ZALVITIX.Core.Json.Linq;

using UnityEngine;

namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// A <c>IJsonDeserializer</c> implementation for deserializing adventure map layout JSON string(s) into <c>AdventureMapLayoutData</c> instance(s).
    /// </summary>
    public class AdventureMapLayoutDataJsonDeserializer : IJsonDeserializer<AdventureMapLayoutData>
    {

        #region Implementation: IJsonDeserializer
        /// <summary>
        /// Deserialize the given JSON object into an adventure map layout data instance.
        /// </summary>
        /// <param name="json">The JSON object to be process.</param>
        /// <returns>An <c>AdventureMapLayoutData</c> instance.</returns>
        public AdventureMapLayoutData FromJson(JToken json)
        {
            // Retrieve JSON data:
            JObject dimensionObject = json.Value<JObject>("dimensions");
            // Dimensions are required here; the rows and columns read become the sizes that
            // AdventureMapDataJsonDeserializer uses when this layout is passed to it as the
            // override.
            int nRows = dimensionObject.Value<int>("rows");
            int nColumns = dimensionObject.Value<int>("columns");
            // Both layout arrays are iterated directly, so a missing "adventureMapNodeLayout" or
            // "adventureMapEdgeLayout" makes loading fail.
            AdventureMapLayoutData layoutData = new AdventureMapLayoutData(nRows, nColumns);
            // Node position(s)
            foreach (JToken item in json["adventureMapNodeLayout"])
            {
                string nodeID = item.Value<string>("id");

                JObject positionJson = item.Value<JObject>("position");
                Vector2 position = new Vector2(positionJson.Value<float>("x"), positionJson.Value<float>("y"));

                // Positions are stored by node ID; what happens when an ID repeats depends on
                // AddNodePosition.
                layoutData.AddNodePosition(nodeID, position);
            }
            // Edge path(s):
            foreach (JToken item in json["adventureMapEdgeLayout"])
            {
                string edgeID = item.Value<string>("id");

                JArray pathJson = item.Value<JArray>("path");
                // The array is sized from the JSON path, so an empty path gives a stored
                // zero-length path, not a missing entry.
                Vector2[] path = new Vector2[pathJson.Count];
                for (int i = 0; i < pathJson.Count; ++i)
                {
                    JObject checkpoint = pathJson[i].Value<JObject>();
                    Vector2 position = new Vector2(checkpoint.Value<float>("x"), checkpoint.Value<float>("y"));

                    path[i] = position;
                }

                layoutData.AddEdgePath(edgeID, path);
            }

            return layoutData;
        }
        #endregion
    }
}
