namespace ZALVITIX.Core {
    /// <summary>
    /// IFeedback contains information on what do after a node is executed. It allows to add segments, change question properties and set backgrounds, audio files, etc.
    /// </summary>
    public interface IFeedback : IIDIdentified<string> {
        /// <summary>
        /// Applies this feedback.
        /// </summary>
        void Apply();
    }
}
