// Stand-in for the Unity engine (outside code): audio sources, clips, the listener and the mixer.
// Nothing is heard; a source keeps its clip and settings and knows whether it is playing (a clip
// plays for its length in game time, or until stopped when it loops).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MOD = 12, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;

        public bool LoadAudioData()
        {
            loadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        private float _startedAt = -1f;
        private float _pausedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool bypassEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public int priority { get; set; } = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Clips played with PlayOneShot (a stand-in record).</summary>
        public readonly List<AudioClip> OneShots = new List<AudioClip>();

        /// <summary>
        /// pitch is ignored here; in Unity a higher pitch plays the clip faster, so it ends sooner.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                if (_startedAt < 0f || _pausedAt >= 0f || clip == null) return false;
                return loop || Time.time - _startedAt < clip.length;
            }
        }

        public float time
        {
            get { return _startedAt < 0f ? 0f : (_pausedAt >= 0f ? _pausedAt : Time.time) - _startedAt; }
            set { _startedAt = Time.time - value; }
        }

        public void Play()
        {
            _startedAt = Time.time;
            _pausedAt = -1f;
        }

        public void Stop()
        {
            _startedAt = -1f;
            _pausedAt = -1f;
        }

        public void Pause()
        {
            if (_startedAt >= 0f && _pausedAt < 0f) _pausedAt = Time.time;
        }

        public void PlayOneShot(AudioClip shot)
        {
            OneShots.Add(shot);
        }

        /// <summary>
        /// volumeScale is ignored here; Unity scales the shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip shot, float volumeScale)
        {
            OneShots.Add(shot);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        /// <summary>
        /// Every name is stored and true is returned; Unity returns false for a name that isn't an
        /// exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _parameters.TryGetValue(name, out value);
        }
    }
}
