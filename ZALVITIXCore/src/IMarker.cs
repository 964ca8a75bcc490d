namespace ZALVITIX.Core {
    /// <summary>
    /// IMarker simply defines an interface for different type of marker which can manage different types of data.
    /// This is the basic interface used internally, though you wont need it in 95% of the situations.
    /// </summary>
    public interface IMarker : IIDIdentified<string> {
        /// <summary>
        /// Gets the title of the marker which can be used to identify the marker in game.
        /// </summary>
        /// <value>
        /// The title of the marker. The title of the marker is typically similar to the id, of the marker. 
        /// The only difference is that the id could contain spaces and special character, 
        /// which makes it impractical to use it as a title of the marker 
        /// (because of the missing support for .net based serialization in unity).
        /// </value>
        string Title { get; }
    }

    /// <summary>
    /// It is not mandatory to use generics for accessing the value of a marker. 
    /// In fact it can be very impractical if you want to display a list of markers (for example in debug output).
    /// As a result the non-generic version of the IMarker interface won't define any value property.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IMarker<T> : IMarker {
        /// <summary>
        /// Value of this Marker, the data this marker contains
        /// </summary>
        /// <value>Can contain the state of a multiple-choice question, counters or any other data. 
        /// What kind of data it contains depends on the type of the marker</value>
        T Value { get; set; }

        /// <summary>
        /// Event is triggered when the value of the marker has changed.
        /// </summary>
        event System.Action<T> ValueChanged;
    }
}
