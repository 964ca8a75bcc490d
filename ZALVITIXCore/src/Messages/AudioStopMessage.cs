/*
 * Non-blocking message asking for audio of one MessageAudioType to stop, carrying its fade
 * duration as given; it loads no assets, so it keeps the base initialization that resolves at
 * once.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;

namespace ZALVITIX.Core.Messages
{
    public class AudioStopMessage : BaseMessage
    {
        public override bool IsBlockingMessage => false;

        public int FadeDuration { get; private set; }
        public MessageAudioType AudioType { get; private set; }

        public AudioStopMessage(string id, int fadeDuration, MessageAudioType audioType, ITrigger trigger = null) :base(id, trigger)
        {
            FadeDuration = fadeDuration;
            AudioType = audioType;
        }
    }
}
