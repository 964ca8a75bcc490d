namespace ZALVITIX.Core {
    /// <summary>
    /// The interface for conditions
    /// </summary>
    public interface ICondition : IIDIdentified<string> {

        /// <summary>
        /// Checks if the contidion is met
        /// </summary>
        /// <returns>True if the condition is met, otherwise false</returns>
        bool IsMet();
    }
}
