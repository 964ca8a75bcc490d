/*
 * Plays a VideoClip onto a UI RawImage and routes its sound through an AudioSource on the same
 * GameObject. Awake caches the VideoPlayer and AudioSource, turns off their play-on-awake, and
 * hides the image. It then shows the image half a second later. Each frame, Update copies the
 * player's current texture into the RawImage once a texture exists. PlayVideo relies on the
 * components that Awake cached, so it must be called after Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;

namespace Fungus
{
    /// <summary>
    /// Video.
    /// </summary> 
    public class Video : MonoBehaviour
    {
        VideoPlayer videoPlayer;                //!< Video player Component

        protected VideoClip videoClip;          //!< Video Clip
        protected AudioSource vAudioSource;     //!< Audio Source

        [SerializeField] protected RawImage rawImage;
        [SerializeField] protected Button skipButton = null;

        private void Awake()
        {
            // Get!
            videoPlayer = gameObject.GetComponent<VideoPlayer>();
            vAudioSource = gameObject.GetComponent<AudioSource>();
            // Alpha 0 keeps the image invisible until ShowRawImage runs from the delayed Invoke.
            rawImage.color = new UnityEngine.Color32(255, 255, 255, 0);
            videoPlayer.playOnAwake = false;
            vAudioSource.playOnAwake = false;
            Invoke("ShowRawImage", 0.5f);
        }

        private void Update()
        {
            // Before the player has produced a texture, this skips the frame and leaves the
            // image's existing texture.
            if (videoPlayer.texture == null) return;
            rawImage.texture = videoPlayer.texture;
        }

        private void ShowRawImage()
        {
            rawImage.color = new UnityEngine.Color32(255, 255, 255, 255);
        }

        /// <summary>
        /// Skip Button Object
        /// </summary>
        public Button SkipButton
        {
            get { return skipButton; }
        }

        /// <summary>
        /// Set Clip & Audio Volume and Play Video.
        /// </summary>
        /// <param name="_videoClip">Video Clip</param>
        /// <param name="_audioVolume">Audio Volume</param>
        public void PlayVideo(VideoClip _videoClip, float _audioVolume)
        {
            videoClip = _videoClip;
            vAudioSource.volume = _audioVolume;
            videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            // Audio track 0 goes to the AudioSource, so the volume set above applies to it.
            videoPlayer.SetTargetAudioSource(0, vAudioSource);
            videoPlayer.IsAudioTrackEnabled(0);
            videoPlayer.clip = videoClip;
            videoPlayer.Play();
        }

    }
}//namespace Fungus
