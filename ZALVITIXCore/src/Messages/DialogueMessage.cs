/*
 * Text message spoken by a character. Text, reading-speed duration and blocking come from
 * TextMessage. InitializeAsync adds the character by resolving an asset ID from a delegate and
 * casting the loaded instance to a character instance. The emotion property ID and the off-screen
 * flag are stored as given for the consumer.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Messages
{
    public class DialogueMessage : TextMessage
    {
        private readonly Func<string> _getCharacterAssetID;
        private readonly Func<string> _getOverrideName;
        public ICharacterAssetInstance Character { get; private set; }
        public string EmotionAssetPropertyID { get; private set; }
        public bool IsOffScreen { get; private set; }
        /// <summary>
        /// Re-evaluated on every read; the value is null when no override delegate was supplied.
        /// </summary>
        public string OverrideName => _getOverrideName == null ? null : _getOverrideName();

        public DialogueMessage(string id, Func<string> getLocalizedText, Func<string> getCharacterAssetID, string emotionAssetPropertyID,
            Func<string, IMarker> getMarker, Func<float> getReadingSpeed = null, ITrigger trigger = null, bool isOffScreen = false, Func<string> getOverrideName = null) : base(
            id, getLocalizedText, getReadingSpeed, getMarker, trigger)
        {
            _getCharacterAssetID = getCharacterAssetID;
            EmotionAssetPropertyID = emotionAssetPropertyID;
            IsOffScreen = isOffScreen;
            _getOverrideName = getOverrideName;
        }

        public override string ToString()
        {
            // Before initialization, or after a failed cast, Character is null and prints as
            // empty.
            return $"DialogueMessage ({Character})";
        }

        public override IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            return assetInstanceSource.GetInstanceAsync(_getCharacterAssetID()).Then(instance => SetCharacterAssetInstance(instance));
        }

        private void SetCharacterAssetInstance(IAssetInstance assetInstance)
        {
            // A non-character instance leaves Character null; the error text calls the ID delegate
            // again, so it shows the current ID.
            Character = assetInstance as ICharacterAssetInstance;
            if (Character == null)
            {
                Debug.LogError($"{GetType()} could not find a character for asset ID {_getCharacterAssetID()}");
            }
        }
    }
}
