/*
 * Provides a flowchart command that plays a sound through AudioSourceController. A non-empty clip
 * name other than "None" takes precedence over the assigned clip. That name is resolved from
 * Resources under the voice-over path and, if absent there, from an asset bundle with the same
 * path. Init does the playback and either continues at once or schedules DoWait after the clip's
 * length.
 */
using UnityEngine;
using ZaltaVik.Tools;
using System;
using ALDELIX;

namespace Fungus
{
    /// <summary>
    /// Plays a one off sound effect.
    /// </summary>
    [CommandInfo("Audio",
                 "Play Sound",
                 "Plays a once-off sound effect. Multiple sound effects can be played at the same time.")]
    [AddComponentMenu("")]
    public class PlaySound : Command
    {
        public int soundId;

        public string soundClipName;

        [Tooltip("Sound effect clip to play")]
        [SerializeField] protected AudioClip soundClip;

        [Tooltip("Wait until the sound has finished playing before continuing execution.")]
        [SerializeField] protected bool waitUntilFinished = false;

        [Tooltip("Volume level of the sound effect")]
        [Range(0f,1f)]
        [SerializeField] protected float volume = 1f;

        protected virtual void DoWait()
        {
            Continue();
        }
        public override void OnEnter()
        {

            // With no clip and no usable name there is nothing to play, so the command continues.
            if (soundClip == null)
            {
                if (string.IsNullOrEmpty(soundClipName) || soundClipName.Equals("None"))
                {
                    Continue();
                    return;
                }
            }
            // A loaded clip overwrites soundClip, so from then on the named clip replaces any clip
            // assigned in the inspector.
            if(!string.IsNullOrEmpty(soundClipName) && !soundClipName.Equals("None"))
            {
                string path = Common.CommonVoiceOverClipLocalPath + soundClipName;
                soundClip = Resources.Load<AudioClip>(path);
                if (soundClip == null)
                {
                    // The bundle is looked up by the same path as Resources, and the asset inside
                    // it by the bare clip name. Init runs only in the callback.
                    Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, path, (bundle) => 
                    {
                        soundClip = bundle.LoadAsset<AudioClip>(soundClipName);
                        Init();
                    });
                }
                else
                {
                    Init();
                }
            }
            else
            {
                Init();
            }
        }

        private void Init()
        {
            COMSingleton<AudioSourceController>.Instance.ReplaceAudio(soundClip, false);
            // The wait is the clip length in seconds, so a 1.5 s clip continues 1.5 s after
            // playback starts.
            if (waitUntilFinished)
            {
                Invoke("DoWait", soundClip.length);
            }
            else
            {
                Continue();
            }
        }

        /// <summary>
        /// Before any load has happened, a command configured by name alone shows that name.
        /// </summary>
        public override string GetSummary()
        {
            if (soundClip == null)
            {
                if(!string.IsNullOrEmpty(soundClipName))
                {
                    return soundClipName;
                }
                else
                {
                    return "Error: No sound clip selected";
                }
            }
            else
            {
                return soundClip.name;
            }
        }

        public override Color GetButtonColor()
        {
            return new Color32(242, 209, 176, 255);
        }
    }
}
