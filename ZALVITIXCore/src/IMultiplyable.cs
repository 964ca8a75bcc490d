namespace ZALVITIX.Core {
    /// <summary>
    /// Generic interface to allow dividing and multplying values of type U. 
    /// </summary>
    /// <typeparam name="U">The type of values which can be divided and multiplied</typeparam>
    public interface IMultiplyable<U> {
        /// <summary>
        /// Multiplies this instance with value.
        /// </summary>
        /// <param name="value">The right operant.</param>
        void Multiply(U value);
        /// <summary>
        /// Divides this instance with value.
        /// </summary>
        /// <param name="value">The right operant.</param>
        void Divide(U value);
    }
}
