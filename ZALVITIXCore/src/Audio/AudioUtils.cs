/*
 * Helpers shared by the audio controllers: mapping a 0 to 1 level to mixer decibels, running
 * linear volume fades as coroutines timed on Time.time (so they follow the time scale), and
 * cloning an AudioSource's settings onto a new source on the same GameObject.
 */
using System;
using System.Collections;
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace ZALVITIX.Core.Audio
{
    public static class AudioUtils
    {
        public const int LoadFromSaveDefaultFadeInMs = 1500;
        
        public static float ConvertToDecibels(float normalized)
        {
            // The level is clamped to 0..1, then log10 plus 1 maps 0.1..1 onto 0..1 and Lerp turns
            // that into -80..0 dB. For example, 1 gives 0 dB, 0.5 gives level 0.699 and about
            // -24.1 dB, and anything at or below 0.1 gives -80 dB because Lerp clamps its factor.
            float level = (Mathf.Log10(Mathf.Clamp01(normalized)) + 1);
            float decibels = Mathf.Lerp(-80f, 0f, level);
            return decibels;   
        }

        public static Coroutine FadeInAudioSource(AudioSource audioSource, float fadeDuration, float targetVolume = 1)
        {
            return UnityRuntime.StartCoroutine(FadeIn(audioSource, fadeDuration, targetVolume));
        }

        public static Coroutine FadeOutAudioSource(AudioSource audioSource, float fadeDuration, Action onFinish = null)
        {
            return UnityRuntime.StartCoroutine(FadeOut(audioSource, fadeDuration, onFinish));
        }

        /// <summary>
        /// These coroutines are not returned, so the caller cannot stop them; the main source and
        /// sources that are not playing are left alone.
        /// </summary>
        public static void FadeOutOtherAudioSources(
            AudioSource mainAudioSource, AudioSource[] audioSources, float duration)
        {
            foreach (var audioSource in audioSources)
            {
                if (audioSource != mainAudioSource && audioSource.isPlaying)
                {
                    UnityRuntime.StartCoroutine(FadeOut(audioSource, duration));
                }
            }
        }
        
        /// <summary>
        /// onFinish runs once for every source that was playing, and not at all when none was.
        /// </summary>
        public static void FadeOutAudioSources(AudioSource[] audioSources, float fadeDuration, Action onFinish = null)
        {
            foreach (var audioSource in audioSources)
            {
                if (audioSource.isPlaying)
                {
                    UnityRuntime.StartCoroutine(FadeOut(audioSource, fadeDuration, onFinish));
                }
            }
        }
        
        public static void StopFadeCoroutine(Coroutine coroutine)
        {
            UnityRuntime.StopCoroutine(coroutine);
        }

        private static IEnumerator FadeOut(AudioSource audioSource, float duration, Action onFinish = null)
        {
            if (audioSource == null) yield break;

            // A zero or negative duration stops at once instead of dividing by it.
            if (duration < float.Epsilon)
            {
                audioSource.Stop();
                audioSource.clip = null;
                onFinish?.Invoke();
                yield break;
            }

            float startVolume = audioSource.volume;
            float startTime = Time.time;
            float endTime = startTime + duration;
            while (true)
            {
                float currentTime = Time.time;
                // Linear ramp to zero: with a start of 0.8 and a duration of 2 s, after 0.5 s the
                // volume is 0.8 - 0.8 * 0.25 = 0.6.
                audioSource.volume = startVolume - startVolume * (currentTime - startTime) / duration;
                if (currentTime >= endTime)
                {
                    break;
                }
                yield return null;
            }

            audioSource.Stop();
            // The starting volume is restored after stopping so the source can be reused at its
            // old level; the clip is cleared.
            audioSource.volume = startVolume;
            audioSource.clip = null;
            onFinish?.Invoke();
        }

        private static IEnumerator FadeIn(AudioSource audioSource, float duration, float targetVolume)
        {
            if (audioSource == null)
            {
                yield break;
            }
            
            if (duration < float.Epsilon)
            {
                audioSource.volume = targetVolume;
                audioSource.Play();
                yield break;
            }

            float startTime = Time.time;
            float endTime = startTime + duration;

            // A fade-in always starts from silence, whatever the source's volume was; the clip
            // must already be set by the caller.
            audioSource.volume = 0f;
            float startVolume = audioSource.volume;

            audioSource.Play();
            while (true)
            {
                float currentTime = Time.time;
                // With a target of 0.6 and a duration of 1.5 s, after 0.75 s the volume is 0.3.
                audioSource.volume = startVolume + (targetVolume - startVolume) * (currentTime - startTime) / duration;
                if (currentTime >= endTime)
                {
                    break;
                }
                yield return null;
            }
        }
        
        public static AudioSource GenerateAudioSourceFromTemplate(AudioSource audioSourceTemplate)
        {
            // The new source shares the template's GameObject, so later GetComponents calls
            // include it; volume, pitch and clip are not copied.
            var generatedAudioSource = audioSourceTemplate.gameObject.AddComponent<AudioSource>();
            
            generatedAudioSource.bypassEffects = audioSourceTemplate.bypassEffects;
            generatedAudioSource.bypassReverbZones = audioSourceTemplate.bypassReverbZones;
            generatedAudioSource.panStereo = audioSourceTemplate.panStereo;
            generatedAudioSource.playOnAwake = audioSourceTemplate.playOnAwake;
            generatedAudioSource.loop = audioSourceTemplate.loop;
            generatedAudioSource.outputAudioMixerGroup = audioSourceTemplate.outputAudioMixerGroup;
            generatedAudioSource.priority = audioSourceTemplate.priority;
            generatedAudioSource.reverbZoneMix = audioSourceTemplate.reverbZoneMix;

            return generatedAudioSource;
        }
    }
}
