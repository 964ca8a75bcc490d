// Stand-in for Unity's video module (outside code): a player that holds its clip and settings and,
// once playing, shows a blank frame of the clip's size; nothing is decoded.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
        public uint width { get; set; } = 1;
        public uint height { get; set; } = 1;
        public ushort audioTrackCount { get; set; } = 1;
    }

    public sealed class VideoPlayer : Behaviour
    {
        private readonly Dictionary<ushort, AudioSource> _targets = new Dictionary<ushort, AudioSource>();

        public bool playOnAwake { get; set; } = true;
        public VideoClip clip { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public bool isPlaying { get; private set; }

        /// <summary>The current frame; null until a clip plays.</summary>
        public Texture texture { get; private set; }

        private void Start()
        {
            if (playOnAwake) Play();
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            _targets[trackIndex] = source;
        }

        /// <summary>Tracks are enabled as a clip has them.</summary>
        public bool IsAudioTrackEnabled(ushort trackIndex)
        {
            return clip != null && trackIndex < clip.audioTrackCount;
        }

        public void Play()
        {
            if (clip == null) return;
            if (texture == null) texture = new RenderTexture((int)clip.width, (int)clip.height, 0);
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            texture = null;
        }
    }
}
