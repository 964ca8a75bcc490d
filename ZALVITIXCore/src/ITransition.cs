/*
 * Describes a move from a start node to a destination node, keyed by an ID and a trigger ID and
 * carrying a strategy. Execution is an enumerator with an optional callback that receives a node.
 */
namespace ZALVITIX.Core {
    using ZALVITIX.Core.Nodes;
    using System;
    using System.Collections;

    public interface ITransition {
        string ID { get; }
        string TriggerID { get; }
        INode DestinationNode { get; }
        INode StartNode { get; }
        ITransitionStrategy Strategy { get; }
        IEnumerator ExecuteAsync(Action<INode> onSwitchNodes=null);
    }
}
