/*
 * Shared base for messages: it stores the ID and an optional trigger, and gives subclasses
 * defaults of zero duration and an initialization that resolves at once when no assets are needed.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using RSG;

namespace ZALVITIX.Core.Messages
{
    public abstract class BaseMessage : IMessage
    {
        public string ID { get; private set; }
        public abstract bool IsBlockingMessage { get; }
        public ITrigger Trigger { get; private set; }

        public bool IsAvailable
        {
            // A message with no trigger is always available; otherwise the trigger decides.
            get { return Trigger == null || Trigger.IsAvailable; }
        }

        public virtual float Duration
        {
            get { return 0.0f; }
        }

        protected BaseMessage(string id, ITrigger trigger = null)
        {
            ID = id;
            Trigger = trigger;
        }

        public virtual IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            return Promise.Resolved();
        }
    }
}
