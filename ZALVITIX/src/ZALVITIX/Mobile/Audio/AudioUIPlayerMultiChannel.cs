/*
 * Plays UI sounds over a ring of AudioSources, so that a new sound need not cut off one that is
 * still playing. The ring starts with every AudioSource on the template's GameObject and, when
 * growth is allowed, gets new sources cloned from the template when all nearby sources are busy.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Audio;
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace ZALVITIX.Mobile.Audio
{
    public class AudioUIPlayerMultiChannel : IAudioUIPlayer
    {
        private readonly AudioSource _audioSourceTemplate;
        private readonly CircularLinkedList<AudioSource> _audioSources;
        private readonly bool _shouldSpawnAudioSources;

        public AudioUIPlayerMultiChannel(AudioSource audioSourceTemplate, bool shouldGrow = true)
        {
            if (audioSourceTemplate == null)
            {
                throw new Exception(GetType().Name + ": AudioSource was null");
            }

            _audioSourceTemplate = audioSourceTemplate;
            // GetComponents also returns the template itself, so the ring holds at least one
            // source.
            _audioSources =
                new CircularLinkedList<AudioSource>(
                    new LinkedList<AudioSource>(_audioSourceTemplate.gameObject.GetComponents<AudioSource>()));
            _shouldSpawnAudioSources = shouldGrow;
        }

        /// <summary>
        /// If the current source is playing, playback moves to the next source; when that one is
        /// busy too and growth is on, a clone is inserted after the current source and used
        /// instead. With two busy sources and growth on, a third is added for the new sound; with
        /// growth off, the busy next source is stopped and reused.
        /// </summary>
        public void Play(AudioUISFX sound)
        {
            if (_audioSources.Current.Value.isPlaying)
            {
                if (_audioSources.Next.Value.isPlaying && _shouldSpawnAudioSources)
                {
                    _audioSources.AddAfterCurrent(AudioUtils.GenerateAudioSourceFromTemplate(_audioSourceTemplate));
                }

                _audioSources.MoveNext();
            }

            // Stopping first lets a reused source restart cleanly with the new clip.
            _audioSources.Current.Value.Stop();
            _audioSources.Current.Value.clip = sound.Audio;
            _audioSources.Current.Value.volume = sound.Volume;
            _audioSources.Current.Value.pitch = sound.Pitch;
            _audioSources.Current.Value.Play();
        }
    }
}
