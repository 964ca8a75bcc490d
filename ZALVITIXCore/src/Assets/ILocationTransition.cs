namespace ZALVITIX.Core.Assets {
    using RSG;

    /// <summary>
    /// Instance of location transition. Location transitions are defined by the media designer
    /// and are used to move the scene from the end of one location to to the beginning of 
    /// another location
    /// </summary>
    public interface ILocationTransition {

        /// <summary>
        /// Gets or sets the start location.
        /// </summary>
        /// <value>The start location.</value>
        ILocationAssetInstance StartLocation { get; set; }

        /// <summary>
        /// Gets or sets the end location.
        /// </summary>
        /// <value>The end location.</value>
        ILocationAssetInstance EndLocation { get; set; }


        /// <summary>
        /// Starts the transition effect.
        /// </summary>
        IPromise StartTransitionAsync();

        /// <summary>
        /// Interrupts 
        /// </summary>
        void InterruptTransition();
    }
}
