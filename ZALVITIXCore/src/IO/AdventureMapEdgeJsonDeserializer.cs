using ZALVITIX.Core.AdventureMap;
using ZALVITIX.Core.Json.Linq;

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// A <c>IJsonDeserializer</c> implementation for deserializing adventure map edge JSON string(s) into <c>AdventureMapEdge</c> instance(s).
    /// </summary>
    public class AdventureMapEdgeJsonDeserializer : IJsonDeserializer<AdventureMapEdge, AdventureMapLayoutData>
    {

        #region Implementation: IJsonDeserializer
        /// <summary>
        /// Deserialize the given JSON object into an adventure map edge instance.
        /// </summary>
        /// <param name="json">The JSON object to be process.</param>
        /// <param name="layoutOverrideData">Adventure map layout data to override the edge path from JSON.</param>
        /// <returns>An <c>AdventureMapEdge</c> instance.</returns>
        public AdventureMapEdge FromJson(JToken json, AdventureMapLayoutData layoutOverrideData)
        {
            // Retrieve JSON data:
            string edgeID = json.Value<string>("id");
            // These IDs are copied as they stand; nothing here checks that the named nodes exist.
            string originNodeID = json.Value<string>("originNodeId");
            string destinationNodeID = json.Value<string>("destinationNodeId");


            List<Vector2> edgePath;
            // An override path wins over the JSON path only for edge IDs the override holds; other
            // edges still need a "path" array, or reading it fails.
            if (layoutOverrideData != null && layoutOverrideData.HasEdgePath(edgeID))
            {
                // Load edge path from the given object:
                edgePath = layoutOverrideData.GetEdgePath(edgeID).ToList();
            }
            else
            {
                // Load edge path from JSON:
                JArray rawCheckpoints = json.Value<JArray>("path");
                // Allocate the edge path array:
                edgePath = new List<Vector2>(rawCheckpoints.Count);
                foreach (JToken checkpointData in rawCheckpoints)
                {
                    // Checkpoints keep their JSON order, so the path runs from the first listed
                    // point to the last.
                    Vector2 checkpoint = new Vector2(
                        checkpointData.Value<float>("x"),
                        checkpointData.Value<float>("y"));
                    edgePath.Add(checkpoint);
                }
            }


            return new AdventureMapEdge(edgeID,
                originNodeID, destinationNodeID, edgePath);
        }
        #endregion
    }
}
