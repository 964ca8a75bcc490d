/*
 * Routes audio requests to one of three channels by their AudioType: one-shot sound effects, and
 * looping ambient and music tracks that crossfade. Play with a message reaches the effect, ambient
 * or music controller, while Play with a saved asset instance and Stop reach only the two looping
 * controllers. Any other type is logged as an error and dropped. The Settings sources are handed
 * to the controllers at construction, and the controllers also read their starting volumes from
 * the stored player settings.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Messages;
using UnityEngine;

namespace ZALVITIX.Core.Audio
{
    public class AudioMessageController : IAudioMessageController, ISavedLoopingAudioPlayer
    {
        /// <summary>
        /// Inspector-serializable holder of the three template AudioSources; each is passed to its
        /// controller's constructor, which throws if it is null.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public AudioSource SFX;
            public AudioSource Ambient;
            public AudioSource Music;
        }
        
        private readonly IAudioMessageController _sfxAudioController;
        private readonly LoopingAudioController _ambientAudioController;
        private readonly LoopingAudioController _musicAudioController;

        public AudioMessageController(Settings settings)
        {
            // Effects are built with allowMultiple false, so each new effect stops those still
            // sounding; ambient and music both start from, and follow, the music volume.
            _sfxAudioController = new SFXAudioController(settings.SFX, AudioSettingsUtils.SoundVolume, false);
            _ambientAudioController = new LoopingAudioController(settings.Ambient, AudioSettingsUtils.MusicVolume);
            _musicAudioController = new LoopingAudioController(settings.Music, AudioSettingsUtils.MusicVolume);
        }

        public void Play(AudioPlayMessage message)
        {
            switch (message.AudioType)
            {
                case MessageAudioType.SFX:
                    // The mute flag is read from player settings for every effect; ambient and
                    // music ignore it here.
                    if (!AudioSettingsUtils.IsMuted)
                    {
                        TryPlayAudioWithController(_sfxAudioController, message);
                    }
                    break;
                case MessageAudioType.Ambient:
                    TryPlayAudioWithController(_ambientAudioController, message);
                    break;
                case MessageAudioType.Music:
                    TryPlayAudioWithController(_musicAudioController, message);
                    break;
                default:
                    Debug.LogErrorFormat("{0}: Invalid audio type for start message = {1}", GetType().Name, message.AudioType);
                    break;
            }
        }

        /// <summary>
        /// Restores a saved looping track; an effect asset has no looping player and lands in the
        /// error branch.
        /// </summary>
        public void Play(IAudioAssetInstance audioAsset)
        {
            switch (audioAsset.AudioType)
            {
                case MessageAudioType.Ambient:
                    TryPlayAudioWithPlayer(_ambientAudioController, audioAsset);
                    break;
                case MessageAudioType.Music:
                    TryPlayAudioWithPlayer(_musicAudioController, audioAsset);
                    break;
                default:
                    Debug.LogErrorFormat("{0}: Invalid audio type for asset = {1}", GetType().Name, audioAsset.AudioType);
                    break;
            }
        }

        /// <summary>
        /// Only ambient and music can be stopped this way; an SFX stop message is logged as
        /// invalid.
        /// </summary>
        public void Stop(AudioStopMessage stopMessage)
        {
            switch (stopMessage.AudioType)
            {
                case MessageAudioType.Ambient:
                    TryStopAudioWithController(_ambientAudioController, stopMessage);
                    break;
                case MessageAudioType.Music:
                    TryStopAudioWithController(_musicAudioController, stopMessage);
                    break;
                default:
                    Debug.LogErrorFormat("{0}: Invalid audio type for stop message = {1}", GetType().Name, stopMessage.AudioType);
                    break;
            }
        }
        
        /// <summary>
        /// The null checks guard the readonly controller fields; the constructor assigns all three
        /// or throws, so these branches log rather than throw.
        /// </summary>
        private void TryPlayAudioWithController(IAudioMessageController controller, AudioPlayMessage message)
        {
            if (controller != null)
            {
                controller.Play(message);
            }
            else
            {
                Debug.LogErrorFormat("{0}: Tried to play message with null controller. MessageID = {1}", GetType().Name, message.ID);
            }
        }
        
        private void TryPlayAudioWithPlayer(ISavedLoopingAudioPlayer player, IAudioAssetInstance audioAsset)
        {
            if (player != null)
            {
                player.Play(audioAsset);
            }
            else
            {
                Debug.LogErrorFormat("{0}: Tried to play message with null controller. MessageID = {1}", GetType().Name, audioAsset.AssetID);
            }
        }
        
        private void TryStopAudioWithController(IAudioMessageController controller, AudioStopMessage message)
        {
            if (controller != null)
            {
                controller.Stop(message);
            }
            else
            {
                Debug.LogErrorFormat("{0}: Tried to play message with null controller. MessageID = {1}", GetType().Name, message.ID);
            }
        }
    }
}
