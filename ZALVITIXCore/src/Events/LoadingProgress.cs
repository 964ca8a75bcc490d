namespace ZALVITIX.Core.Events
{
    /// <summary>
    /// The progress of a loading operation from one scene to another.
    /// </summary>
    public class LoadingProgress
    {
        /// <summary>
        /// The loading proggress type
        /// </summary>
        public LoadingType Type { get; private set; }

        /// <summary>
        /// The current loading state
        /// </summary>
        public LoadingState Current { get; private set; }

        /// <summary>
        /// The current progress value on a scale from 0 to 1.
        /// </summary>
        public float Value { get; private set; }

        /// <summary>
        /// A unique identifier string for the item being loaded.
        /// </summary>
        public string LoadingID { get; private set; }

        /// <summary>
        /// Constructs a new LoadingProgress instance.
        /// </summary>
        /// <param name="type">The type of the progress</param>
        /// <param name="value">The value of the progress.</param>
        public LoadingProgress(LoadingType type, float value)
        {
            Type = type;
            Value = value;
            // Constructors that take a value always report Running, even for a value of 1.
            Current = LoadingState.Running;
        }

        /// <summary>
        /// Constructs a new LoadingProgress instance.
        /// </summary>
        /// <param name="type">The type of the progress</param>
        /// <param name="loadingID">The loading ID any kind of string</param>
        /// <param name="value">The value of the progress.</param>
        public LoadingProgress(LoadingType type, string loadingID, float value)
        {
            // Only this constructor sets LoadingID; the others leave it null.
            Type = type;
            LoadingID = loadingID;
            Value = value;
            Current = LoadingState.Running;
        }

        /// <summary>
        /// Constructs a new LoadingProgress
        /// </summary>
        /// <param name="type">The loading category</param>
        /// <param name="state">The new loading state</param>
        public LoadingProgress(LoadingType type, LoadingState state)
        {
            // The value follows the state: 0 for Start and Running, 1 for Done.
            Type = type;
            Current = state;
            switch (state)
            {
                case LoadingState.Start:
                case LoadingState.Running:
                    Value = 0;
                    break;
                case LoadingState.Done:
                    Value = 1.0f;
                    break;
                // Any other state value leaves Value at its default of 0.
                default:
                    break;
            }
        }

        /// <summary>
        /// The state of the loading process
        /// </summary>
        public enum LoadingState
        {
            /// <summary>
            /// Initial state value.
            /// </summary>
            Start,
            /// <summary>
            /// Loading has started
            /// </summary>
            Running,
            /// <summary>
            /// all assets have been loaded
            /// </summary>
            Done
        }

        /// <summary>
        /// Determines what loading progress is being reported.
        /// </summary>
        public enum LoadingType
        {
            /// <summary>
            /// Episode loading (downloading from server).
            /// </summary>
            Episode,

            /// <summary>
            /// Scene assets loading.
            /// </summary>
            Assets,

            /// <summary>
            /// Marker loading.
            /// </summary>
            Marker
        }
    }
}
