namespace ZALVITIX.Core {
    /// <summary>
    /// Generic interface to allow set value of type U. 
    /// </summary>
    /// <typeparam name="U">The type of values which can be setted</typeparam>
    public interface ISetable<U> {
        /// <summary>
        /// Replaces the instance's value in place. It is the plain-assignment companion to IAddable
        /// and IMultiplyable.
        /// </summary>
        void Set(U value);
    }
}
