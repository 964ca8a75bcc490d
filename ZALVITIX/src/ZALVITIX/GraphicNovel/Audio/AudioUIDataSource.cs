/*
 * Asset, created from the editor's create menu, that holds five inspector-edited lists, one per UI
 * sound category, each pairing a typed sound id with an AudioUISFX. Each GetAudioClip overload
 * does a linear List.Find over the matching list and returns that entry's Audio. AudioUIController
 * calls these lookups before routing the clip to a channel.
 */
using UnityEngine;
using ZALVITIX.Mobile.Audio;
using System.Collections.Generic;
using System;

namespace ZALVITIX.GraphicNovel.Audio
{
    [CreateAssetMenu(menuName = "UI/Audio Data", fileName = "AudioUIDataSource")]
    public class AudioUIDataSource : ScriptableObject
    {
        /// <summary>
        /// Each entry class pairs an id enum from its own category with a clip, so an id can only
        /// be looked up in its own list.
        /// </summary>
        [Serializable] 
        public class ButtonSound
        {
            public AudioConstants.UISounds.Button ID;
            public AudioUISFX Audio;
        }
        [Serializable]
        public class Jingle
        {
            public AudioConstants.UISounds.Jingle ID;
            public AudioUISFX Audio;
        }
        [Serializable]
        public class CurrencyGeneratedSound
        {
            public AudioConstants.UISounds.CurrencyGenerated ID;
            public AudioUISFX Audio;
        }
        [Serializable]
        public class PurchaseConfirmationSound
        {
            public AudioConstants.UISounds.PurchaseConfirmation ID;
            public AudioUISFX Audio;
        }

        [Serializable]
        public class ShowUISound
        {
            public AudioConstants.UISounds.Show ID;
            public AudioUISFX Audio;
        }

        /// <summary>
        /// Serialized by Unity from the asset. Order matters only when an id appears more than
        /// once.
        /// </summary>
        [SerializeField] private List<ButtonSound> _buttonSounds;
        [SerializeField] private List<Jingle> _jingles;
        [SerializeField] private List<CurrencyGeneratedSound> _currencyGeneratedSounds;
        [SerializeField] private List<PurchaseConfirmationSound> _purchaseConfirmationSounds;
        [SerializeField] private List<ShowUISound> _showUISounds;

        public AudioUISFX GetAudioClip(AudioConstants.UISounds.Button id)
        {
            // Find returns the first entry whose ID matches, so with duplicates the earlier entry
            // wins. If no entry matches, Find returns null and reading .Audio throws
            // NullReferenceException, so every id that is played needs an entry.
            return _buttonSounds.Find(sound => sound.ID == id).Audio;
        }
        public AudioUISFX GetAudioClip(AudioConstants.UISounds.CurrencyGenerated id)
        {
            // Same first-match lookup, over the currency-generated list.
            return _currencyGeneratedSounds.Find(sound => sound.ID == id).Audio;
        }

        public AudioUISFX GetAudioClip(AudioConstants.UISounds.Jingle id)
        {
            // Same first-match lookup, over the jingle list.
            return _jingles.Find(sound => sound.ID == id).Audio;
        }

        public AudioUISFX GetAudioClip(AudioConstants.UISounds.PurchaseConfirmation id)
        {
            // Same first-match lookup, over the purchase-confirmation list.
            return _purchaseConfirmationSounds.Find(sound => sound.ID == id).Audio;
        }

        public AudioUISFX GetAudioClip(AudioConstants.UISounds.Show id)
        {
            // Same first-match lookup, over the show list.
            return _showUISounds.Find(sound => sound.ID == id).Audio;
        }
    }
}
