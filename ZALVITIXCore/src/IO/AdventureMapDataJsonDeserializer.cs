using ZALVITIX.Core.AdventureMap;
using ZALVITIX.Core.Json.Linq;

using System;
using System.Collections.Generic;

namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// A <c>IJsonDeserializer`2</c> implementation for deserializing adventure map JSON string(s) into <c>IAdventureMapData</c> instance(s).
    /// </summary>
    public class AdventureMapDataJsonDeserializer : IJsonDeserializer<IAdventureMapData, IGameState>
    {
        /// <summary>
        /// (Private) Function that returns achievement marker instance for the given achievement marker ID.
        /// </summary>
        private Func<string, AchievementMarker> _achievementSource;
        /// <summary>
        /// (Private) Adventure map layout data to override the algorithmically calculated data from the subroutines.
        /// </summary>
        private AdventureMapLayoutData _layoutOverrideData;

        /// <summary>
        /// Construct an instance of the AdventureMapDataJsonDeserializer.
        /// </summary>
        /// <param name="layoutOverrideData">Adventure map layout data to override the algorithmically calculated data.</param>
        public AdventureMapDataJsonDeserializer(AdventureMapLayoutData layoutOverrideData = null)
        {
            _layoutOverrideData = layoutOverrideData;
        }


        /// <summary>
        /// Deserialize the given JSON object into adventure map data.
        /// </summary>
        /// <param name="json">The JSON object to be process.</param>
        /// <param name="gameState">The game state.</param>
        /// <returns>A <c>AdventureMapData</c> instance.</returns>
        public IAdventureMapData FromJson(JToken json, IGameState gameState)
        {
            // The achievement lookup captures this call's gameState, so each call's nodes resolve
            // achievements against the state passed to that call.
            AdventureMapNodeJsonDeserializer nodeDeserializer = new AdventureMapNodeJsonDeserializer(_layoutOverrideData,
                (string id) => gameState.Get<AchievementMarker>(id));
            AdventureMapEdgeJsonDeserializer edgeDeserializer = new AdventureMapEdgeJsonDeserializer();


            // RETRIEVE JSON DATA =======
            //  The initial node ID:
            string initialNodeID = json.Value<string>("initialAdventureMapNodeId");
            //  The map dimension data:
            JObject dimensionObject = json.Value<JObject>("dimensions");
            // The dimensions object is always read, even when the override replaces the sizes; a
            // missing "dimensions" still fails before the override is used.
            int nRows = dimensionObject.Value<int>("rows");
            int nColumns = dimensionObject.Value<int>("columns");
            // Override sizes replace the JSON sizes outright; for example, JSON 4x5 with an
            // override of 6x6 gives a 6x6 map.
            if (_layoutOverrideData != null)
            {
                nRows = _layoutOverrideData.NRows;
                nColumns = _layoutOverrideData.NColumns;
            }
            //  The node(s) data:
            JArray nodeDataArrayObject = json.Value<JArray>("adventureMapNodes");
            //  The edge(s) data:
            JArray edgeDataArrayObject = json.Value<JArray>("adventureMapEdges");
            // ========================


            IAdventureMapData adventureMapData;
            // Either array missing makes this method return null, with only a log entry, instead
            // of throwing, so callers must handle a null result.
            if (nodeDataArrayObject == null || edgeDataArrayObject == null)
            {
                UnityEngine.Debug.LogError("Invalid adventure map JSON: this is due to gamebook bug GB-1834");
                adventureMapData = null;
            }
            else
            {
                // Create containers from node(s) and edge(s) data:
                List<AdventureMapNode> nodes = new List<AdventureMapNode>(nodeDataArrayObject.Count);
                List<AdventureMapEdge> edges = new List<AdventureMapEdge>(edgeDataArrayObject.Count);
                // Nodes are read before edges and keep their JSON order; each is compared against
                // the initial node ID read above.
                foreach (JToken nodeData in nodeDataArrayObject)
                {
                    AdventureMapNode node = nodeDeserializer.FromJson(nodeData, initialNodeID);
                    nodes.Add(node);
                }
                foreach (JToken edgeData in edgeDataArrayObject)
                {
                    // The override is passed to every edge, and only edges whose IDs it holds take
                    // their path from it.
                    AdventureMapEdge edge = edgeDeserializer.FromJson(edgeData, _layoutOverrideData);
                    edges.Add(edge);
                }

                adventureMapData = new AdventureMapData(
                    initialNodeID, nRows, nColumns, nodes, edges);
            }

            return adventureMapData;
        }
    }
}
