/*
 * Plays one-shot effects on a ring of AudioSources taken from the template's GameObject, moving to
 * the next free source and cloning a new one when the current and next sources are both busy. With
 * allowMultiple false, every Play first stops all sources, so only the newest effect sounds.
 * Volume comes from the template and follows SoundVolumeChanged.
 */
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace ZALVITIX.Core.Audio
{
    public class SFXAudioController : IAudioMessageController
    {
        private readonly AudioSource _audioSourceTemplate;
        private readonly bool _allowMultiple;
        private readonly CircularLinkedList<AudioSource> _audioSources;

        public SFXAudioController(AudioSource audioSourceTemplate, float initVolume, bool allowMultiple = true)
        {
            if (audioSourceTemplate == null)
            {
                throw new System.Exception($"{GetType().Name}: AudioSource was null");
            }
            
            _audioSourceTemplate = audioSourceTemplate;
            _audioSourceTemplate.volume = initVolume;
            _allowMultiple = allowMultiple;

            // Unlike in the looping controller, the template itself is part of this list.
            _audioSources = new CircularLinkedList<AudioSource>(
                new System.Collections.Generic.LinkedList<AudioSource>(
                    _audioSourceTemplate.gameObject.GetComponents<AudioSource>()));

            AudioSettingsUtils.SoundVolumeChanged.AddListener(OnSoundVolumeChanged);
        }

        public void StopAllSounds()
        {
            foreach (var audioSource in _audioSources.List)
            {
                audioSource.Stop();
            }
        }
        
        public void Play(AudioPlayMessage audioMessage)
        {
            if (!_allowMultiple)
            {
                StopAllSounds();
            }
            
            // After StopAllSounds the current source is idle, so the ring only rotates when
            // overlapping effects are allowed.
            if (_audioSources.Current.Value.isPlaying)
            {
                if (_audioSources.Next.Value.isPlaying)
                {
                    _audioSources.AddAfterCurrent(AudioUtils.GenerateAudioSourceFromTemplate(_audioSourceTemplate));
                }
                _audioSources.MoveNext();
            }

            // The message's volume is overwritten with the current sound volume.
            audioMessage.Volume = _audioSourceTemplate.volume;
            
            _audioSources.Current.Value.clip = audioMessage.AudioAssetInstance.AudioClip;
            _audioSources.Current.Value.pitch = audioMessage.Pitch;
            _audioSources.Current.Value.volume = audioMessage.Volume;
            _audioSources.Current.Value.Play();
        }

        /// <summary>
        /// The message is not read: every source stops at once, without a fade.
        /// </summary>
        public void Stop(AudioStopMessage message)
        {
            StopAllSounds();
        }

        private void OnSoundVolumeChanged(float value)
        {
            if (_audioSourceTemplate == null) return;
            _audioSourceTemplate.volume = value;
            // Unlike the music handler, this updates every source, playing or not.
            foreach (var audioSource in _audioSources.List)
            {
                audioSource.volume = value;
            }
        }
    }
}
