/*
 * Wraps an AudioClip as an asset instance with settable pitch, volume and an optional
 * MessageAudioType, and converts those settings to and from a LoopingAudioSaveState. InitAsync
 * only stores the ID, name and properties and resolves immediately. UsageTracker always returns
 * null, so no usage tracking is provided.
 */
using RSG;
using System.Collections.Generic;
using UnityEngine;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.SaveState;

namespace ZALVITIX.Core.Assets
{
    public class AudioAssetInstance : IAudioAssetInstance
    {
        public string AssetID { get; set; }
        public string Name { get; private set; }

        public bool IsActive { get; set; }

        public float Pitch { get; set; }
        public float Volume { get; set; }

        public MessageAudioType? AudioType { get; set; }

        public AudioClip AudioClip { get; private set; }

        public IEnumerable<IAssetProperty> AssetProperties { get; private set; }
        public IAssetUsageTracker UsageTracker => null;

        public AudioAssetInstance(AudioClip audioClip)
        {
            AudioClip = audioClip;
        }

        public IPromise InitAsync(string assetID, string name, IEnumerable<IAssetProperty> assetProperties)
        {
            AssetID = assetID;
            Name = name;
            AssetProperties = assetProperties;

            return Promise.Resolved();
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            AssetProperties = assetProperties;
        }

        public ISaveStateItem GetSaveState()
        {
            if (!AudioType.HasValue)
            {
                // Without an AudioType there is nothing to save, so callers get null instead of a
                // save state item.
                return null;
            }

            // SavedEntityID is set to AssetID so that RestoreFromSaveState can match the state
            // back to this instance.
            return new LoopingAudioSaveState()
            {
                SavedEntityID = AssetID,
                AudioType = AudioType.Value,
                Pitch = Pitch,
                Volume = Volume
            };
        }

        public void RestoreFromSaveState(ISaveStateItem saveState)
        {
            var audioSaveState = saveState as LoopingAudioSaveState;
            // A state of another type, or one saved for a different AssetID, is logged and
            // ignored, and the current settings stay unchanged.
            if (audioSaveState == null || audioSaveState.SavedEntityID != AssetID)
            {
                Debug.LogError(GetType().Name + ": Invalid save state for AUDIO: " + AssetID);
                return;
            }

            AudioType = audioSaveState.AudioType;
            Pitch = audioSaveState.Pitch;
            Volume = audioSaveState.Volume;
        }
    }
}
