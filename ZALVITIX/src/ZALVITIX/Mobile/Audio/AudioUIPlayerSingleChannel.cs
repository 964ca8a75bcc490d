/*
 * Plays each UI sound on a single AudioSource, cutting off whatever it was playing; while that
 * source is inactive or disabled, sounds are dropped without any message.
 */
using UnityEngine;

namespace ZALVITIX.Mobile.Audio
{
    public class AudioUIPlayerSingleChannel : IAudioUIPlayer
    {
        private readonly AudioSource _channel;

        public AudioUIPlayerSingleChannel(AudioSource audioChannel)
        {
            _channel = audioChannel;
        }

        public void Play(AudioUISFX sound)
        {
            if (_channel.isActiveAndEnabled)
            {
                _channel.Stop();
                _channel.clip = sound.Audio;
                _channel.volume = sound.Volume;
                _channel.pitch = sound.Pitch;
                _channel.Play();
            }
        }
    }
}
