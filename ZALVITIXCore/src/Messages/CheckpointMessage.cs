/*
 * Non-blocking message carrying only the content ID of a checkpoint title; turning that ID into
 * text is left to its consumer.
 */
using ZALVITIX.Core.Components;

namespace ZALVITIX.Core.Messages
{
    public class CheckpointMessage : BaseMessage
    {
        public override bool IsBlockingMessage => false;
        public string TitleContentID { get; private set; }

        public CheckpointMessage(string id, string titleContentID, ITrigger trigger = null) : base(id, trigger)
        {
            TitleContentID = titleContentID;
        }
    }
}
