// Stand-in for Unity Timeline / Playables (outside code): a director plays its asset for the asset's
// duration, advancing its time with the frames, and stops (back to time 0) at the end. Bindings are
// kept; nothing is animated on screen.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    public struct PlayableBinding
    {
        public PlayableBinding(string streamName, Object sourceObject)
        {
            this.streamName = streamName;
            this.sourceObject = sourceObject;
        }

        public string streamName { get; }

        /// <summary>The track whose output this is; the key that SetGenericBinding binds.</summary>
        public Object sourceObject { get; }
    }

    public class PlayableAsset : ScriptableObject
    {
        private readonly List<PlayableBinding> _outputs = new List<PlayableBinding>();

        /// <summary>Seconds the asset plays for.</summary>
        public virtual double duration { get; set; }

        public virtual IEnumerable<PlayableBinding> outputs { get { return _outputs; } }
    }

    /// <summary>A Behaviour in Unity; a MonoBehaviour here so that the frames advance it.</summary>
    public class PlayableDirector : MonoBehaviour
    {
        [SerializeField] private PlayableAsset m_PlayableAsset;
        private readonly Dictionary<Object, Object> _bindings = new Dictionary<Object, Object>();

        public PlayableAsset playableAsset
        {
            get { return m_PlayableAsset; }
            set { m_PlayableAsset = value; }
        }

        public double duration { get { return m_PlayableAsset != null ? m_PlayableAsset.duration : 0d; } }

        public double time { get; set; }

        public PlayState state { get; private set; }

        public void Play()
        {
            if (m_PlayableAsset == null) return;
            state = PlayState.Playing;
        }

        public void Pause()
        {
            state = PlayState.Paused;
        }

        public void Stop()
        {
            state = PlayState.Paused;
            time = 0d;
        }

        public void SetGenericBinding(Object key, Object value)
        {
            if (key != null) _bindings[key] = value;
        }

        private void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (time >= duration) Stop();
        }
    }
}
