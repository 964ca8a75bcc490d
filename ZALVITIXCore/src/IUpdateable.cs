namespace ZALVITIX.Core {
    /// <summary>
    /// Interface for updatable object types
    /// </summary>
    public interface IUpdateable {

        /// <summary>Updates the specified delta ms.</summary>
        /// <param name="timeMs">Real runtime in miliseconds</param>
        void Update(int timeMs);
    }
}
