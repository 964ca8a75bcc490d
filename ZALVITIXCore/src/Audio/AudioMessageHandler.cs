/*
 * Adapts the generic message pipeline to audio: play and stop messages are passed to the injected
 * controller, and the return value tells whether this handler took the message.
 */
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Messages;
using UnityEngine;

namespace ZALVITIX.Core.Audio
{
    public class AudioMessageHandler : IMessageHandler
    {
        private IAudioMessageController _audioController;

        public AudioMessageHandler(IAudioMessageController audioController)
        {
            _audioController = audioController;
        }

        /// <summary>
        /// Any other message type returns false without touching the controller.
        /// </summary>
        public bool TryHandleMessage(IMessage message, bool reverse = false)
        {
            if (message is AudioPlayMessage)
            {
                return HandleStartMessage(message as AudioPlayMessage);
            }
            else if (message is AudioStopMessage)
            {
                return HandleStopMessage(message as AudioStopMessage);
            }

            return false;
        }

        private bool HandleStartMessage(AudioPlayMessage soundMessage)
        {
            // A play message without an asset instance is rejected and logged instead of being
            // forwarded to the controller.
            if (soundMessage.AudioAssetInstance != null)
            {
                _audioController.Play(soundMessage);
                return true;
            }

            Debug.LogErrorFormat("{0}: AudioStartMessage clip is null", GetType().Name);
            return false;
        }

        private bool HandleStopMessage(AudioStopMessage stopMessage)
        {
            if (stopMessage != null)
            {
                _audioController.Stop(stopMessage);
                return true;
            }

            Debug.LogErrorFormat("{0}: Stop Message is null", GetType().Name);
            return false;
        }
    }
}
