using ZALVITIX.Core.Nodes;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALVITIX.Core
{
    /// <summary>
    /// An edge from StartNode to DestinationNode, fired by the trigger with TriggerID. All
    /// transition behavior lives in Strategy.
    /// </summary>
    public class Transition : ITransition
    {
        public string ID { get; private set; }

        public string TriggerID { get; private set; }

        public INode DestinationNode { get; private set; }

        public ITransitionStrategy Strategy { get; private set; }

        public INode StartNode { get; private set; }

        /// <summary>
        /// Constructs a new Transition instance.
        /// </summary>
        /// <param name="id">The id of the transition instance.</param>
        /// <param name="triggerID">The id of the trigger that executes the transition.</param>
        /// <param name="startNode">The node from which the transition starts.</param>
        /// <param name="destinationNode">Node assigned to this transition.</param>
        /// <param name="strategy">Transition strategy.</param>
        public Transition(string id, string triggerID, INode startNode, INode destinationNode, ITransitionStrategy strategy)
        {
            this.ID = id;
            this.TriggerID = triggerID;
            this.StartNode = startNode;
            this.DestinationNode = destinationNode;
            this.Strategy = strategy;
        }

        public IEnumerator ExecuteAsync(Action<INode> onSwitchNodes = null)
        {
            // Because this is an iterator, the strategy's enumerator is created on the first
            // MoveNext, not when ExecuteAsync is called.
            IEnumerator transitionProcess = Strategy.ExecuteTransitionAsync(this, onSwitchNodes);
            // Each value the strategy yields is passed up unchanged for the caller to act on.
            while (transitionProcess.MoveNext())
            {
                yield return transitionProcess.Current;
            }
        }
    }
}
