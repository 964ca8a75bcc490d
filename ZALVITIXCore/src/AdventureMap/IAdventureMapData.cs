/*
 * Read-only view of an adventure map: its initial node ID, row and column counts, nodes and edges.
 */
namespace ZALVITIX.Core.AdventureMap {
    using System.Collections.Generic;

    public interface IAdventureMapData {

        string InitialAdventureMapNodeID { get; }

        int NRows { get; }

        int NColumns { get; }

        IEnumerable<AdventureMapNode> Nodes { get; }

        IEnumerable<AdventureMapEdge> Edges { get; }
    }
}
