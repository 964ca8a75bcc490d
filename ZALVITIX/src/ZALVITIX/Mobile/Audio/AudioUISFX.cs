/*
 * Serializable settings for one UI sound: the clip, plus volume and pitch that both default to 1.
 */
using System;
using UnityEngine;


namespace ZALVITIX.Mobile.Audio
{
    [Serializable]
    public class AudioUISFX
    {
        public AudioClip Audio;
        public float Volume = 1;
        public float Pitch = 1;

        public override string ToString()
        {
            return Audio.name;
        }
    }
}
