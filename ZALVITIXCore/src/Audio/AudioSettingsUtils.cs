/*
 * Stores the mute flag and the music and sound volumes in PlayerPrefs, writing a default the first
 * time a missing key is read, and applies the mute state to an AudioMixer parameter. Every volume
 * write is flushed to disk and then broadcast through the two static events, which the looping and
 * effect controllers subscribe to so that playing sources follow the new level. Mute only drives
 * the mixer to full or silent, never to the stored volumes.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

namespace ZALVITIX.Core.Audio
{
    /// <summary>
    /// Concrete subclass of UnityEvent&lt;float&gt; carrying the new volume level.
    /// </summary>
    public class AudioVolumeChangedEvent : UnityEvent<float> { }
    
    public static class AudioSettingsUtils
    {
        private const string _isMutedPlayerPrefsKey = "ZALVITIX.Core.Audio.AudioUISettings.IsMuted";
        private const string _musicVolumePlayerPrefsKey = "ZALVITIX.Core.Audio.AudioUISettings.MusicVolume";
        private const string _soundVolumePlayerPrefsKey = "ZALVITIX.Core.Audio.AudioUISettings.SoundVolume";
        private const float _defaultMusicVolume = 1;
        private const float _defaultSoundVolume = 1;

        public static AudioVolumeChangedEvent SoundVolumeChanged = new AudioVolumeChangedEvent();
        public static AudioVolumeChangedEvent MusicVolumeChanged = new AudioVolumeChangedEvent();

        /// <summary>
        /// Reading this has a side effect: with no stored key it saves false first. The flag is
        /// stored as an int, 0 or 1.
        /// </summary>
        public static bool IsMuted
        {
            get
            {
                if (PlayerPrefs.HasKey(_isMutedPlayerPrefsKey))
                {
                    return Convert.ToBoolean(PlayerPrefs.GetInt(_isMutedPlayerPrefsKey));
                }
                else
                {
                    SaveMutedSettings(false);
                    return false;
                }
            }
        }
        public static float MusicVolume
        {
            get
            {
                // A first read writes the default of 1, which also raises MusicVolumeChanged
                // before the value is returned.
                if (!PlayerPrefs.HasKey(_musicVolumePlayerPrefsKey))
                {
                    SaveMusicVolumeSetting(_defaultMusicVolume);
                }
                return PlayerPrefs.GetFloat(_musicVolumePlayerPrefsKey);
            }
            set => SaveMusicVolumeSetting(value);
        }
        public static float SoundVolume
        {
            get
            {
                if (!PlayerPrefs.HasKey(_soundVolumePlayerPrefsKey))
                {
                    SaveSoundVolumeSetting(_defaultSoundVolume);
                }
                return PlayerPrefs.GetFloat(_soundVolumePlayerPrefsKey);
            }
            set => SaveSoundVolumeSetting(value);
        }

        public static void UnmuteForMixer(AudioMixer mixer, string mixerVolumeParameter)
        {
            SaveMutedSettings(false);
            if (mixer != null)
            {
                // Unmuting sets the mixer to ConvertToDecibels(1), which is 0 dB, regardless of
                // the stored music volume.
                mixer.SetFloat(mixerVolumeParameter, AudioUtils.ConvertToDecibels(_defaultMusicVolume));
            }
        }
        public static void MuteForMixer(AudioMixer mixer, string mixerVolumeParameter)
        {
            SaveMutedSettings(true);
            if (mixer != null)
            {
                // ConvertToDecibels(0) takes Log10 of 0, giving negative infinity; Lerp clamps its
                // factor, so the mixer gets -80 dB.
                mixer.SetFloat(mixerVolumeParameter, AudioUtils.ConvertToDecibels(0));
            }
        }
        public static void SetAudioMuted(bool isMuted, AudioMixer mixer, string mixerVolumeParameter)
        {
            SaveMutedSettings(isMuted);
            if (mixer != null)
            {
                mixer.SetFloat(mixerVolumeParameter, AudioUtils.ConvertToDecibels(isMuted == true ? 0 : 1));
            }
            
        }
        public static void SetMixer(AudioMixer mixer, string mixerVolumeParameter)
        {
            if (mixer != null)
            {
                // Reapplies the stored mute flag without changing it; the read may create the key
                // with false.
                mixer.SetFloat(mixerVolumeParameter, AudioUtils.ConvertToDecibels(AudioSettingsUtils.IsMuted == true ? 0 : 1));
            }
        }

        private static void SaveMutedSettings(bool value)
        {
            PlayerPrefs.SetInt(_isMutedPlayerPrefsKey, Convert.ToInt32(value));
            PlayerPrefs.Save();
        }

        private static void SaveMusicVolumeSetting(float volume)
        {
            PlayerPrefs.SetFloat(_musicVolumePlayerPrefsKey, volume);
            PlayerPrefs.Save();
            MusicVolumeChanged.Invoke(volume);
        }
        
        private static void SaveSoundVolumeSetting(float volume)
        {
            PlayerPrefs.SetFloat(_soundVolumePlayerPrefsKey, volume);
            PlayerPrefs.Save();
            SoundVolumeChanged.Invoke(volume);
        }
    }
}
