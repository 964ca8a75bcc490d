/*
 * Plays UI sound effects through a fixed set of channels. Each typed Play overload fetches the
 * clip from the data source and passes it, with its channel, to TryToPlay. TryToPlay finds the
 * player that the constructor built for that channel, plays the clip, and then raises
 * StartedPlayingSFX with the AudioSource from Settings that matches the channel. Nothing plays
 * when the global mute or this instance's mute flag is on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZALVITIX.Core.Audio;
using ZALVITIX.Mobile.Audio;

namespace ZALVITIX.GraphicNovel.Audio
{
    public class AudioUIController : IAudioSFXPlayer
    {
        /// <summary>
        /// Inspector-serialized inputs. Each AudioSource is wrapped by one player in the
        /// constructor and is also the value that StartedPlayingSFX reports for its channel.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public AudioUIDataSource DataSource;
            public AudioSource ButtonChannel;
            public AudioSource ShowChannel;
            public AudioSource JingleChannel;
            public AudioSource PurchaseChannel;
            public AudioSource CurrencyGeneratedChannel;
        }

        /// <summary>
        /// Raised after a clip is handed to a player. It is not raised when muted, when the channel
        /// has no entry, or when the entry is null.
        /// </summary>
        public event Action<AudioSource> StartedPlayingSFX;

        /// <summary>
        /// Assigned only in the constructor, so the per-instance mute is fixed for the controller's
        /// lifetime.
        /// </summary>
        private bool _muteUISfx;
        private readonly Settings _settings;
        /// <summary>
        /// Holds one player per channel, filled once in the constructor. Dictionary.Add throws on a
        /// repeated key, so each channel can be registered only once.
        /// </summary>
        private readonly Dictionary<AudioConstants.UIChannels, IAudioUIPlayer> _players;

        public AudioUIController(Settings settings, bool muteUISfx = false)
        {
            _muteUISfx = muteUISfx;
            _settings = settings;
            _players = new Dictionary<AudioConstants.UIChannels, IAudioUIPlayer>();

            _players.Add(AudioConstants.UIChannels.Button, new AudioUIPlayerSingleChannel(_settings.ButtonChannel));
            // Button and Jingle get single-channel players. CurrencyGenerated, Purchase and Show
            // get multi-channel players built with the flag set to true.
            _players.Add(AudioConstants.UIChannels.CurrencyGenerated, new AudioUIPlayerMultiChannel(_settings.CurrencyGeneratedChannel, true));
            _players.Add(AudioConstants.UIChannels.Jingle, new AudioUIPlayerSingleChannel(_settings.JingleChannel));
            _players.Add(AudioConstants.UIChannels.Purchase, new AudioUIPlayerMultiChannel(_settings.PurchaseChannel, true));
            _players.Add(AudioConstants.UIChannels.Show, new AudioUIPlayerMultiChannel(_settings.ShowChannel, true));
        }

        public void Play(AudioConstants.UISounds.Button id)
        {
            // The clip is looked up before TryToPlay checks mute, so the data source lookup runs
            // even while muted.
            TryToPlay(
                    _settings.DataSource.GetAudioClip(id), 
                    AudioConstants.UIChannels.Button
                );
        }
        public void Play(AudioConstants.UISounds.CurrencyGenerated id)
        {
            TryToPlay(
                    _settings.DataSource.GetAudioClip(id), 
                    AudioConstants.UIChannels.CurrencyGenerated
                );
        }

        public void Play(AudioConstants.UISounds.Jingle id)
        {
            TryToPlay(
                    _settings.DataSource.GetAudioClip(id), 
                    AudioConstants.UIChannels.Jingle
                );
        }

        public void Play(AudioConstants.UISounds.PurchaseConfirmation id)
        {
            TryToPlay(
                    _settings.DataSource.GetAudioClip(id), 
                    AudioConstants.UIChannels.Purchase
                );
        }

        public void Play(AudioConstants.UISounds.Show id)
        {
            TryToPlay(
                    _settings.DataSource.GetAudioClip(id), 
                    AudioConstants.UIChannels.Show
                );
        }

        private void TryToPlay(AudioUISFX sound, AudioConstants.UIChannels channelId)
        {
            // Mute short-circuits everything after it, including the event.
            if (AudioSettingsUtils.IsMuted || _muteUISfx) return; 

            IAudioUIPlayer player;
            if (_players.TryGetValue(channelId, out player))
            {
                // A null entry is logged rather than played, so callers never see an exception
                // from this path.
                if (player == null)
                {
                    Debug.LogErrorFormat("{0}: Audio Player is empty when trying to play sound = {1}",
                        GetType().Name, sound.ToString());
                }
                else
                {
                    player.Play(sound);
                    // Raised only after player.Play returns, so subscribers see the channel that
                    // just started.
                    TriggerStartedPlayingSFXEvent(channelId);
                }
            }
            else
            {
                Debug.LogErrorFormat("{0}: Channel does not exist when trying to play sound = {1}",
                    GetType().Name, sound.ToString());
            }
        }

        /// <summary>
        /// Maps a channel id back to its AudioSource in Settings, because players do not expose
        /// their source.
        /// </summary>
        private void TriggerStartedPlayingSFXEvent(AudioConstants.UIChannels id)
        {
            // Without subscribers the switch is skipped entirely.
            if(StartedPlayingSFX != null)
            {
                AudioSource channel;
                switch (id)
                {
                    case AudioConstants.UIChannels.Button:              channel = _settings.ButtonChannel;              break;
                    case AudioConstants.UIChannels.CurrencyGenerated:   channel = _settings.CurrencyGeneratedChannel;   break;
                    case AudioConstants.UIChannels.Jingle:              channel = _settings.JingleChannel;              break;
                    case AudioConstants.UIChannels.Purchase:            channel = _settings.PurchaseChannel;            break;
                    case AudioConstants.UIChannels.Show:                channel = _settings.ShowChannel;                break;
                    // A channel missing from the switch reports a null AudioSource to subscribers.
                    default:                                            channel = null;                                 break;
                }

                StartedPlayingSFX(channel);
            }
        }
    }
}
