namespace ZALVITIX.Core {
    /// <summary>
    /// Interface for optimized and unified identification of arbitrary objects.
    /// </summary>
    public interface IIDIdentified<T> {

        /// <summary>
        /// Gets the id is an unique identifier of the object implementing this interface
        /// </summary>
        /// <value>The unique identifier</value>
        T ID { get; }
    }
}
