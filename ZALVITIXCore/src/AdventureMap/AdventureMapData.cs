/*
 * Holds the data of one adventure map as IAdventureMapData: the initial node ID, grid size, nodes
 * and edges. Every property is set once in the constructor. The node and edge sequences are stored
 * as given and are not copied.
 */
namespace ZALVITIX.Core.AdventureMap {
    using System.Collections.Generic;

    public class AdventureMapData : IAdventureMapData {

        public string InitialAdventureMapNodeID { get; private set; }

        public int NRows { get; private set; }

        public int NColumns { get; private set; }

        public IEnumerable<AdventureMapNode> Nodes { get; private set; }

        public IEnumerable<AdventureMapEdge> Edges { get; private set; }

        public AdventureMapData(string initialNodeID, int nRows, int nColumns, IEnumerable<AdventureMapNode> nodes, IEnumerable<AdventureMapEdge> edges) {
            this.InitialAdventureMapNodeID = initialNodeID;
            this.NRows = nRows;
            this.NColumns = nColumns;
            this.Nodes = nodes;
            this.Edges = edges;
        }
    }
}
