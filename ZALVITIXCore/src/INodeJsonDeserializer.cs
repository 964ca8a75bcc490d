namespace ZALVITIX.Core {
    using ZALVITIX.Core.Nodes;
    using ZALVITIX.Core.Modules;
    using System;

    /// <summary>
    /// Interface for checking if a node has been initialized.
    /// </summary>
    public interface INodeJsonDeserializer {
        /// <summary>
        /// Gets a value indicating whether this node is initialized.
        /// </summary>
        /// <value><c>true</c> if this node is initialized; otherwise, <c>false</c>.</value>
        bool IsNodeInitialized { get; }

        /// <summary>
        /// Second phase of node creation. It takes a node lookup by ID and a transition effect
        /// source, so references between nodes are resolved only after all nodes exist.
        /// </summary>
        INode FinishCreation(Func<string, INode> getNodeByID, ITransitionEffectSource transitionEffectSource);

        /// <summary>
        /// First phase. It needs only a module lookup, so it can run before any other node is
        /// complete.
        /// </summary>
        INode StartCreation(Func<string, IModule> getModuleByID);
    }
}
