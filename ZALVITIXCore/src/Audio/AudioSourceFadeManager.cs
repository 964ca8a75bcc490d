/*
 * Pairs one AudioSource with the handle of its current fade coroutine so that starting a fade
 * first stops the one still running; otherwise a fade-in and a fade-out would both write the
 * volume each frame. Durations arrive in milliseconds and are converted to seconds, so 1500
 * becomes 1.5.
 */
using UnityEngine;

namespace ZALVITIX.Core.Audio
{
    using Utils;

    public class AudioSourceFadeManager
    {
        private readonly AudioSource _audioSource;
        private Coroutine _fader;

        public AudioSource AudioSource => _audioSource;

        public AudioSourceFadeManager(AudioSource audioSource, Coroutine coroutine = null)
        {
            _audioSource = audioSource;
            _fader = coroutine;
        }

        public void FadeIn(int fadeDuration, float targetVolume)
        {
            if (_fader != null)
            {
                UnityRuntime.StopCoroutine(_fader);
            }
            _fader = AudioUtils.FadeInAudioSource(_audioSource, ConvertFromMilliseconds(fadeDuration), targetVolume);
        }

        public void FadeOut(int fadeDuration)
        {
            if (_fader != null)
            {
                UnityRuntime.StopCoroutine(_fader);
            }
            _fader = AudioUtils.FadeOutAudioSource(_audioSource, ConvertFromMilliseconds(fadeDuration));
        }

        private float ConvertFromMilliseconds(int milliseconds)
        {
            return milliseconds * 0.001f;
        }
    }
}
