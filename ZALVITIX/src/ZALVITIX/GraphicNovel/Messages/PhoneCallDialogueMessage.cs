/*
 * A dialogue text message tied to a character asset. InitializeAsync requests the character by the
 * ID its delegate returns and stores the result as Character. Unlike MessengerDialogueMessage, it
 * has no blank-ID check. An error is logged when the instance is not an IGraphicNovelCharacter.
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
    public class PhoneCallDialogueMessage : TextMessage
    {
        private readonly Func<string> _getCharacterAssetID;

        public PhoneCallDialogueMessage(string id,
            Func<string> getLocalizedText, Func<string> getCharacterAssetID, Func<string, IMarker> getMarker,
            Func<float> getReadingSpeed = null, ITrigger trigger = null)
            : base(id, getLocalizedText, getReadingSpeed, getMarker, trigger)
        {
            _getCharacterAssetID = getCharacterAssetID;
        }

        public IGraphicNovelCharacter Character { get; private set; }

        public override string ToString()
        {
            // This uses the same "DialogueMessage" label as MessengerDialogueMessage, so this
            // string alone does not tell the two apart.
            return string.Format("DialogueMessage ({0})", Character);
        }

        public override IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            return assetInstanceSource.GetInstanceAsync(_getCharacterAssetID())
                .Then(instance => SetCharacterAssetInstance(instance));
        }

        private void SetCharacterAssetInstance(IAssetInstance assetInstance)
        {
            Character = assetInstance as IGraphicNovelCharacter;
            if (Character == null)
            {
                // The delegate is invoked again for the log, so the reported ID is its value at
                // that moment.
                Debug.LogError("{0} could not find a character for asset ID {1}"
                    .F(GetType(), _getCharacterAssetID()));
            }
        }
    }
}
