using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using GamebookEngine;

namespace ALDELIX
{
    public class AudioSourceController : COMSingleton<AudioSourceController>
    {
        static AudioSourceController instance;
        List<AudioSource> audios;
        AudioClip bgMusicClip;

        /// <summary>
        /// Adds one non-autoplaying source and then collects every AudioSource on this object. From
        /// then on, index 0 is driven as background music and every later index as a sound-effect
        /// slot, so the saved music and sound volumes are applied along that split.
        /// </summary>
        public override void Init()
        {
            var audio = gameObject.AddComponent<AudioSource>();
            audio.playOnAwake = false;
            var audios = transform.GetComponents<AudioSource>();
            this.audios = new List<AudioSource>(audios);
            SetMusicVolume(PlayerInfoController.Instance.GetMusicVolume());
            SetAudioVolume(PlayerInfoController.Instance.GetSoundVolume());
        }
        /// <summary>
        /// 替换音频
        /// </summary>
        public void ReplaceAudio(AudioClip clip, bool loop = false, bool isBgMusic = false)
        {
            if (clip == null)
                return;
            AudioSource audio = null;
            // Background music always reuses slot 0 and so replaces whatever music was playing
            // there.
            if (isBgMusic)
            {
                audio = audios[0];
            }
            else
            {
                // The scan does not stop at the first match, so the last idle effect slot wins.
                // For example, with slots 1 playing, 2 idle and 3 idle, slot 3 is reused.
                for (int i = 1; i < audios.Count; i++)
                {
                    if (!audios[i].isPlaying || audios[i].clip == null)
                    {
                        audio = audios[i];
                    }

                }
                // When every effect slot is busy, the pool grows by one source. That source stays
                // in the list for later reuse.
                if (audio == null)
                {
                    audio = gameObject.AddComponent<AudioSource>();
                    audio.playOnAwake = false;
                    audio.volume = PlayerInfoController.Instance.GetSoundVolume();
                    audios.Add(audio);
                }
                // A reused slot may still hold a dialog-specific volume, so it is reset to the
                // saved sound volume.
                audio.volume = PlayerInfoController.Instance.GetSoundVolume();
            }
            audio.clip = clip;
            audio.loop = loop;
            audio.Play();
        }

        public void PlayUIBgMusic()
        {
            // The clip is cached after its first load. Resources is tried first, and the asset
            // bundle only when that returns null.
            if (bgMusicClip == null)
            {
                bgMusicClip = Resources.Load<AudioClip>("Audios/common/bgmusic");
                if (bgMusicClip == null)
                {
                    // The bundle load finishes in a callback, so the music starts only once the
                    // clip has been loaded from the bundle.
                    AssetBundleTool.Instance.LoadAssetBundle(this, "Audios/common/bgmusic", (bundle) =>
                    {
                        if (bgMusicClip != null)
                            bgMusicClip.UnloadAudioData();
                        bgMusicClip = bundle.LoadAsset<AudioClip>("bgmusic");
                        bgMusicClip.LoadAudioData();
                        ReplaceAudio(bgMusicClip, true, true);
                    }, null, true);
                }
                else
                    ReplaceAudio(bgMusicClip, true, true);
            }
            else
                ReplaceAudio(bgMusicClip, true, true);
        }
        /// <summary>
        /// Uses the same slot search as ReplaceAudio, but the source plays at the caller's volume
        /// instead of the saved sound volume.
        /// </summary>
        public void SayDialogAudio(AudioClip clip, float volume, bool loop = false)
        {
            AudioSource audio = null;
            for (int i = 1; i < audios.Count; i++)
            {
                if (!audios[i].isPlaying || audios[i].clip == null)
                {
                    audio = audios[i];
                }

            }
            if (audio == null)
            {
                audio = gameObject.AddComponent<AudioSource>();
                audio.playOnAwake = false;
                audio.volume = volume;
                audios.Add(audio);
            }
            audio.clip = clip;
            audio.volume = volume;
            audio.loop = loop;
            audio.Play();
        }

        public void StopAudio(AudioClip clip)
        {
            // Matches by clip across every slot, including the music slot, so every source
            // currently holding that clip is stopped.
            for (int i = 0; i < audios.Count; i++)
            {
                if (audios[i].clip == clip)
                {
                    audios[i].Stop();
                }
            }
        }
        public void StopAll()
        {
            for (int i = 0; i < audios.Count; i++)
            {
                audios[i].Stop();
            }
        }
        /// <summary>
        /// Pauses each source, music slot included, whose current clip is the given one.
        /// </summary>
        public void PauseAudio(AudioClip clip)
        {
            for (int i = 0; i < audios.Count; i++)
            {
                if (audios[i].clip == clip)
                {
                    audios[i].Pause();
                }
            }
        }
        /// <summary>
        /// Restarts playback on each source, music slot included, that still holds the given clip.
        /// </summary>
        public void PlayAudio(AudioClip clip)
        {
            for (int i = 0; i < audios.Count; i++)
            {
                if (audios[i].clip == clip)
                {
                    audios[i].Play();
                }
            }
        }
        /// <summary>
        /// Returns the lowest-index source holding the clip, or null when none holds it.
        /// </summary>
        public AudioSource GetAudioSourceByClip(AudioClip clip)
        {
            for (int i = 0; i < audios.Count; i++)
            {
                if (audios[i].clip == clip)
                {
                    return audios[i];
                }
            }
            return null;
        }
        public void StopBgMusic()
        {


            audios[0].Stop();
        }
        public void PauseBgMusic()
        {


            audios[0].Pause();
        }
        public void PlayBgMusic()
        {


            audios[0].Play();
        }

        public void SetMusicVolume(float volume)
        {
            // Only slot 0 counts as music, so this leaves effect and dialog volumes untouched.
            audios[0].volume = volume;
        }
        public void SetAudioVolume(float volume)
        {
            // Starts at 1 to skip the music slot. Sources added later take their volume when they
            // are created or reused.
            for (int i = 1; i < audios.Count; i++)
            {
                audios[i].volume = volume;
            }
        }
    }
}
