/*
 * Non-blocking message that starts or stops the effect named by EffectID, depending on SwitchType;
 * it loads no assets and keeps the base initialization.
 */
using ZALVITIX.Core.Components;

namespace ZALVITIX.Core.Messages
{
    public class EffectMessage : BaseMessage
    {
        public enum EffectSwitchType { Start, Stop }

        public override bool IsBlockingMessage => false;
        public string EffectID { get; private set; }
        public EffectSwitchType SwitchType { get; private set; }

        public EffectMessage(string id, string effectID, EffectSwitchType switchType, ITrigger trigger = null) : base(id, trigger)
        {
            EffectID = effectID;
            SwitchType = switchType;
        }
    }
}
