/*
 * A text message spoken by a character. InitializeAsync looks up the character asset and stores it
 * in Character. When the character ID is blank, it resolves at once and Character stays null.
 */
using System;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Assets;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Messages
{
    public class MessengerDialogueMessage : TextMessage, IIMMessageInterface
    {
        private readonly Func<string> _getCharacterAssetID;

        public MessengerDialogueMessage(string id,
            Func<string> getLocalizedText, Func<string> getCharacterAssetID, Func<string, IMarker> getMarker,
            Func<float> getReadingSpeed = null, ITrigger trigger = null)
            : base(id, getLocalizedText, getReadingSpeed, getMarker, trigger)
        {
            _getCharacterAssetID = getCharacterAssetID;
        }

        public IGraphicNovelCharacter Character { get; private set; }

        public override string ToString()
        {
            // The label shows the resolved Character, so it reads differently before and after
            // initialization.
            return string.Format("DialogueMessage ({0})", Character);
        }

        public override IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            var characterAssetId = _getCharacterAssetID();
            // Blank or whitespace IDs skip the asset lookup instead of requesting an empty ID.
            if (string.IsNullOrWhiteSpace(characterAssetId))
            {
                return Promise.Resolved();
            }

            return assetInstanceSource.GetInstanceAsync(characterAssetId).
                Then(instance => SetCharacterAssetInstance(instance));
        }

        private void SetCharacterAssetInstance(IAssetInstance assetInstance)
        {
            // A non-character instance sets Character to null and is only logged, so the promise
            // still resolves.
            Character = assetInstance as IGraphicNovelCharacter;
            if (Character == null)
            {
                Debug.LogError("{0} could not find a character for asset ID {1}"
                    .F(GetType(), _getCharacterAssetID()));
            }
        }
    }
}
