/*
 * Contract for acting on audio play and stop messages.
 */
namespace ZALVITIX.Core.Audio {
    using ZALVITIX.Core.Messages;

    public interface IAudioMessageController {
        void Play(AudioPlayMessage message);

        void Stop(AudioStopMessage message);
    }
}
