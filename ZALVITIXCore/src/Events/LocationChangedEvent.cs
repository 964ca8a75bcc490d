using ZALVITIX.Core.Assets;

namespace ZALVITIX.Core.Events
{
    /// <summary>
    /// Event notifiying of the change of the current location
    /// </summary>
    public class LocationChangedEvent
    {
        /// <summary>
        /// The new locaton instance
        /// </summary>
        public ILocationAssetInstance Location { get; private set; }

        /// <summary>
        /// The location is stored as passed, including null.
        /// </summary>
        public LocationChangedEvent(ILocationAssetInstance location)
        {
            Location = location;
        }
    }
}
