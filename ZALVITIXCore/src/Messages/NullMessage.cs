/*
 * Placeholder message that is never available and has no trigger, zero duration and an
 * initialization that resolves at once. The parameterless constructor leaves ID null.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using RSG;

namespace ZALVITIX.Core.Messages
{
    public class NullMessage : IMessage
    {
        public string ID { get; private set; }
        public float Duration => 0.0f;
        public ITrigger Trigger => null;
        public bool IsAvailable => false;
        public bool IsBlockingMessage => false;

        public NullMessage() : this(null) { }

        public NullMessage(string id)
        {
            ID = id;
        }

        public IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            return Promise.Resolved();
        }
    }
}
