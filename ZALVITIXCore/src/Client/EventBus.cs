/*
 * Static holder for one shared EventHandler instance, Tracking, reachable from anywhere.
 */
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.Client
{
    public static class EventBus
    {
        public static readonly EventHandler Tracking = new EventHandler();
    }
}
