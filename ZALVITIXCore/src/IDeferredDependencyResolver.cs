namespace ZALVITIX.Core {
    /// <summary>
    /// Interface to mark in-game objects that need a call of ResolveDependencies().
    /// This method tries to resolve any references this object will have to other episode objects as deferred dependencies of the object.
    /// </summary>
    public interface IDeferredDependencyResolver {

        /// <summary>
        /// Gets a value indicating whether the object doesn't have any further dependencies.
        /// If false, there are still children of this object to be resolved (like the entire 
        /// AdvancedModuleNodeFactory used in Advanced Module Nodes).
        /// </summary>
        /// <value><c>true</c> if this object has resolved its dependencies; otherwise, <c>false</c>.</value>
        bool HasResolvedDependencies { get; }

        /// <summary>
        /// Try to resolve the dependencies and pull the references as needed from the IDataManager
        /// </summary>
        void ResolveDependencies();
    }
}
