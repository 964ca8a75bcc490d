/*
 * Plays looping tracks with crossfades over a ring of AudioSourceFadeManagers built from the
 * AudioSources on the template's GameObject. When the current source is playing, each Play fades
 * it out and moves to the next source, cloning a new one if that one is also still playing. It
 * then fades the new clip in there, so the old and new tracks overlap for the fade length. The
 * controller tracks the asset instance now playing and its IsActive flag, and its volume follows
 * MusicVolumeChanged.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Utils;
using UnityEngine;

namespace ZALVITIX.Core.Audio
{
    public class LoopingAudioController : IAudioMessageController, ISavedLoopingAudioPlayer
    {
        private readonly AudioSource _audioTemplateSource;
        private readonly CircularLinkedList<AudioSourceFadeManager> _audioSources;
        
        private IAudioAssetInstance _currentPlayingAudioAsset = null;
        
        public IAudioAssetInstance CurrentPlayingAudio => _currentPlayingAudioAsset;

        public LoopingAudioController(AudioSource audioSourceTemplate, float initVolume)
        {
            if (audioSourceTemplate == null)
            {
                throw new System.Exception($"{GetType().Name}: Audio Source is Null");
            }

            _audioTemplateSource = audioSourceTemplate;
            // Loop and volume are set on the template, which then serves as the volume source for
            // every Play and as the model for cloned sources.
            _audioTemplateSource.loop = true;
            _audioTemplateSource.volume = initVolume;

            _audioSources = new CircularLinkedList<AudioSourceFadeManager>(
                new AudioSourceFadeManager(_audioTemplateSource));
            var sources = _audioTemplateSource.gameObject.GetComponents<AudioSource>();
            // Index 0 is skipped, as the ring was seeded with the template; every other existing
            // source is forced to loop.
            for (int i = 1; i < sources.Length; i++)
            {
                sources[i].loop = true;
                _audioSources.AddAfterCurrent(new AudioSourceFadeManager(sources[i]));
            }
            
            AudioSettingsUtils.MusicVolumeChanged.AddListener(OnMusicVolumeChanged);
            
        }

        public void Play(AudioPlayMessage message)
        {
            if (message?.AudioAssetInstance?.AudioClip == null)
            {
                Debug.LogWarningFormat("{0}: Tried to play null audio", GetType().Name);
                return;
            }
            
            // The message's own volume is replaced by the current music volume, which is then
            // written back onto the asset instance.
            message.Volume = _audioTemplateSource.volume;
            
            // The fade-out comes first because it may advance the ring, so the fade-in then
            // targets the freed source; both use the same duration, which makes them a crossfade.
            FadeOutCurrentAudio(message.FadeDurationMs);
            FadeInWithAudio(message.AudioAssetInstance.AudioClip, message.Pitch, message.FadeDurationMs, message.Volume);
            message.AudioAssetInstance.IsActive = true;

            UpdateAssetInstanceToMessage(message);
            _currentPlayingAudioAsset = message.AudioAssetInstance;
        }

        public void Play(IAudioAssetInstance audioAsset)
        {
            if (audioAsset?.AudioClip == null)
            {
                Debug.LogWarningFormat("{0}: Tried to play null audio", GetType().Name);
                return;
            }

            audioAsset.Volume = _audioTemplateSource.volume;
            
            // Saved assets always use the fixed 1500 ms fade, and their stored pitch is reapplied.
            FadeOutCurrentAudio(AudioUtils.LoadFromSaveDefaultFadeInMs);
            FadeInWithAudio(audioAsset.AudioClip, audioAsset.Pitch, 
                AudioUtils.LoadFromSaveDefaultFadeInMs, audioAsset.Volume);
            audioAsset.IsActive = true;
            _currentPlayingAudioAsset = audioAsset;
        }

        public void Stop(AudioStopMessage message)
        {
            // Every playing source fades, including ones already fading out; the current position
            // in the ring is not moved.
            foreach (var audioSource in _audioSources.List)
            {
                if (audioSource.AudioSource.isPlaying)
                {
                    audioSource.FadeOut(message.FadeDuration);   
                }
            }

            if (_currentPlayingAudioAsset != null)
            {
                CurrentPlayingAudio.IsActive = false;
            }

            _currentPlayingAudioAsset = null;
        }
        
        private void FadeOutCurrentAudio(int fadeDurationMs)
        {
            // Trace: the ring holds A (current, playing) and then B (still fading out). B is busy,
            // so C is cloned after A, A fades out, and C becomes current for the new clip. If A is
            // silent, nothing happens and A receives the clip.
            if (_audioSources.Current.Value.AudioSource.isPlaying)
            {
                if (_audioSources.Next.Value.AudioSource.isPlaying)
                {
                    _audioSources.AddAfterCurrent(new AudioSourceFadeManager(
                        AudioUtils.GenerateAudioSourceFromTemplate(_audioTemplateSource)));
                }
                _audioSources.Current.Value.FadeOut(fadeDurationMs);
                _audioSources.MoveNext();
                if (_currentPlayingAudioAsset != null)
                {
                    _currentPlayingAudioAsset.IsActive = false;
                }
            }
        }

        private void FadeInWithAudio(AudioClip clip, float pitch, int fadeDurationMs, float volume)
        {
            _audioSources.Current.Value.AudioSource.clip = clip;
            _audioSources.Current.Value.AudioSource.pitch = pitch;
            _audioSources.Current.Value.FadeIn(fadeDurationMs, volume);
        }

        private void UpdateAssetInstanceToMessage(AudioPlayMessage audioMessage)
        {
            audioMessage.AudioAssetInstance.AudioType = audioMessage.AudioType;
            audioMessage.AudioAssetInstance.Volume = audioMessage.Volume;
            audioMessage.AudioAssetInstance.Pitch = audioMessage.Pitch;
        }
        
        private void OnMusicVolumeChanged(float value)
        {
            if (_audioTemplateSource == null) return;
            _audioTemplateSource.volume = value;
            foreach (var audioSource in _audioSources.List)
            {
                if (audioSource.AudioSource.isPlaying)
                {
                    audioSource.AudioSource.volume = value;   
                }
            }
        }
    }
}
