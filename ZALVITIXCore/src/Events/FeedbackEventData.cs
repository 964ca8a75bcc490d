namespace ZALVITIX.Core.Events
{
    /// <summary>
    /// Data that is send with a FeedbackEvent to give further information about the event.
    /// </summary>
    /// <conceptualRelatedTo cref="IFeedbackEvent"/>
    public class FeedbackEventData
    {
        /// <summary>
        /// The <b>marker</b> involved into this event.
        /// </summary>
        public IMarker Marker { get; private set; }

        /// <summary>
        /// Indicates if the marker value was changed.
        /// </summary>
        public bool DidChangeValue { get; private set; }

        /// <summary>
        /// Both values are set once here and are read-only afterwards. The marker is stored as
        /// passed, including null.
        /// </summary>
        public FeedbackEventData(IMarker marker, bool didChangeValue)
        {
            Marker = marker;
            DidChangeValue = didChangeValue;
        }
    }
}
