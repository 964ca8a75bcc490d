using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.Mobile.Control;
using UnityEngine;
using UnityEngine.Audio;
using ZALVITIX.Mobile.Networking;

namespace ZALVITIX.GraphicNovelClient
{
    /// <summary>
    /// Splash screen setup that starts the jingle and reports its length through BlockTime, so
    /// listeners can hold the screen while it plays.
    /// </summary>
    public class SplashScreenInstaller : MonoBehaviour, ITimeBlock
    {
        //Unity Serialize Fields
        //======================================
        [SerializeField]
        private AudioUIController.Settings _audioUIControllerSettngs;

        [SerializeField]
        private AudioMixer _audioMixer;

        [SerializeField]
        private AudioConstants.UISounds.Jingle _jingleToPlay;

        //Backing Fields
        //=====================================
        IAudioSFXPlayer _sfxPlayer;

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        void Awake()
        {
            InternetStatus.InitializePolling(false);
            _sfxPlayer = new PELRIMEX.Adapter.NullAudioUIController();
            // Subscribe before Start plays the jingle, so the started event is not missed.
            _sfxPlayer.StartedPlayingSFX += OnStartedPlayingSFX;
        }

        /// <summary>
        /// Start is called on the frame when a script is enabled just before
        /// any of the Update methods is called the first time.
        /// </summary>
        void Start()
        {
            //Set the audio mixer to the AudioSettingsUtils
            ZALVITIX.Core.Audio.AudioSettingsUtils.SetMixer(_audioMixer, "MasterVolume");

            _sfxPlayer.Play(_jingleToPlay);
        }

        private void OnStartedPlayingSFX(AudioSource source)
        {
            // With no source or clip the block time is 0, so listeners are still notified and need
            // not wait.
            float seconds = (source != null && source.clip != null) ? source.clip.length : 0.0f;
            TriggerJingleStartedPlaying(seconds);
        }

        #region ITimeBlock implementation
        public event System.Action<float> BlockTime;
        private void TriggerJingleStartedPlaying(float seconds)
        {
            BlockTime?.Invoke(seconds);
        }
        #endregion
    }
} //namespace ZALVITIX.GraphicNovelClient
