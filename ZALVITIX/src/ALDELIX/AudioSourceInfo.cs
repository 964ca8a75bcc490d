/*
 * Records the name of an AudioSource's clip with fixed playback settings, then replays that clip
 * as music through the Fungus music manager. Restore looks first in Resources under the
 * Audios/Music path and only falls back to an asset bundle load, which plays the clip from its
 * callback once the bundle arrives.
 */
using UnityEngine;
using Fungus;

namespace ALDELIX
{
    [System.Serializable]
    public class AudioSourceInfo
    {
        public string musicClipName;    //背景音乐
        public float atTime;    //播放进度
        public bool loop;   //是否循环播放
        public float fadeDuration;  //淡入时长

        /// <summary>
        /// With a null source or no clip, every field keeps its default, so musicClipName stays
        /// null and Restore does nothing.
        /// </summary>
        public AudioSourceInfo(AudioSource audioSource)
        {
            if (audioSource != null && audioSource.clip != null)
            {
                musicClipName = audioSource.clip.name;
                atTime = 0.0f;
                loop = true;
                fadeDuration = 1.0f;
            }
        }

        public void Restore()
        {
            if (!string.IsNullOrEmpty(musicClipName))
            {
                AudioClip musicClip = Resources.Load<AudioClip>("Audios/Music/" + musicClipName);
                if (musicClip == null)
                {
                    // Playback waits for the bundle callback, and if the clip is still not found
                    // there, nothing plays.
                    AssetBundleTool.Instance.LoadAssetBundle(null, "Audios/Music/" + musicClipName, delegate (Bundle bundle)
                    {
                        musicClip = bundle.LoadAsset<AudioClip>(musicClipName);
                        if (musicClip != null)
                        {
                            // Negative start times are clamped, so an atTime of -2 starts the
                            // music at 0.
                            FungusManager.Instance.MusicManager.PlayMusic(musicClip, loop, fadeDuration, Mathf.Max(0.0f, atTime));
                        }
                    }, null, false);
                }
                else
                {
                    FungusManager.Instance.MusicManager.PlayMusic(musicClip, loop, fadeDuration, Mathf.Max(0.0f, atTime));
                }
            }
        }
    }
}
