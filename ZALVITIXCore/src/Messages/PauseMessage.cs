/*
 * Blocking message with no content; it only halts the flow, optionally gated by a trigger.
 */
using ZALVITIX.Core.Components;

namespace ZALVITIX.Core.Messages
{
    public class PauseMessage : BaseMessage
    {
        public override bool IsBlockingMessage
        {
            get { return true; }
        }

        public PauseMessage(string id, ITrigger trigger = null) : base(id, trigger)
        {
        }
    }
}
