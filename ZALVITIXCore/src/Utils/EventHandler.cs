using System;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// A channel of fired events (EventBus.Tracking): Fire hands each event to the subscribers of
    /// Fired.
    /// </summary>
    public class EventHandler
    {
        public event Action<object> Fired;

        public void Fire(object trackingEvent)
        {
            if (Fired != null)
                Fired(trackingEvent);
        }
    }
}
