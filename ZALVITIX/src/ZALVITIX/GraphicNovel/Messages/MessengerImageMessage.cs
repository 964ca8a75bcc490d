/*
 * A blocking message that shows an image together with a character, with an optional zoom flag.
 * InitializeAsync loads the image asset first and then the character asset, one after the other.
 * Each step handles a null delegate or a blank ID by logging and resolving, and a wrong asset type
 * is also only logged. Initialization can therefore finish with Image or Character still null.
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
    public class MessengerImageMessage : BaseMessage, IIMMessageInterface
    {
        private readonly Func<string> _getImageAssetID;
        private readonly Func<string> _getCharacterAssetID;

        public MessengerImageMessage(string id,
            Func<string> getImageAssetID,
            Func<string> getCharacterAssetID,
            bool enableZoom = false,
            ITrigger trigger = null)
            : base(id, trigger)
        {
            _getImageAssetID = getImageAssetID;
            _getCharacterAssetID = getCharacterAssetID;
            EnableZoom = enableZoom;
        }

        public override bool IsBlockingMessage { get { return true; } }

        public Sprite Image { get; private set; }

        public IGraphicNovelCharacter Character { get; private set; }

        public bool EnableZoom { get; private set; }

        public override IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            // Character loading starts only after the image step's promise resolves. If the image
            // load rejects, the character step is skipped and the rejection is passed on.
            return InitImage(assetInstanceSource).Then(() => InitCharacter(assetInstanceSource));
        }

        private IPromise InitImage(IAssetInstanceSource assetInstanceSource)
        {
            // A null delegate is treated like a blank ID: it logs and resolves instead of
            // throwing.
            var imageAssetId = _getImageAssetID == null ? null : _getImageAssetID();
            if (string.IsNullOrWhiteSpace(imageAssetId))
            {
                Debug.LogError("Empty image asset ID in " + GetType().Name);
                return Promise.Resolved();
            }

            return assetInstanceSource.GetInstanceAsync(imageAssetId).Then(instance => SetImageAssetInstance(instance));
        }
       
        private IPromise InitCharacter(IAssetInstanceSource assetInstanceSource)
        {
            // This uses the same handling as the image ID: a null delegate or a whitespace ID
            // resolves without a lookup.
            var characterAssetId = _getCharacterAssetID == null ? null : _getCharacterAssetID();
            if (string.IsNullOrWhiteSpace(characterAssetId))
            {
                Debug.LogError("Empty character asset ID in " + GetType().Name);
                return Promise.Resolved();
            }

            return assetInstanceSource.GetInstanceAsync(characterAssetId).Then(instance => SetCharacter(instance));
        }

        private void SetImageAssetInstance(IAssetInstance assetInstance)
        {
            // Image is assigned only on success, so a non-image instance keeps whatever value
            // Image already had.
            var imageAsset = assetInstance as IImageAssetInstance;
            if (imageAsset != null)
            {
                Image = imageAsset.Sprite;
            }
            else
            {
                Debug.LogError("{0} requires an image of type {1}".F(GetType(), typeof(IImageAssetInstance)));
            }
        }

        private void SetCharacter(IAssetInstance assetInstance)
        {
            // Character is assigned only on success, so a wrong type keeps any earlier value
            // rather than clearing it. MessengerDialogueMessage differs here: it sets Character to
            // null.
            var character = assetInstance as IGraphicNovelCharacter;
            if (character != null)
            {
                Character = character;
            }
            else
            {
                Debug.LogError("{0} requires a character of type {1}".F(GetType(), typeof(IGraphicNovelCharacter)));
            }
        }
    }
}
