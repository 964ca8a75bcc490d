namespace ZALVITIX.Core {
    /// <summary>
    /// Generic interface to allow subtracting and adding values of type U. 
    /// </summary>
    /// <typeparam name="U">The type of values which can be subtracted and added</typeparam>
    public interface IAddable<U> {
        /// <summary>
        /// Both change this instance in place and return nothing. The caller keeps no separate
        /// result.
        /// </summary>
        void AddTo(U value);
        void SubtractFrom(U value);
    }
}
