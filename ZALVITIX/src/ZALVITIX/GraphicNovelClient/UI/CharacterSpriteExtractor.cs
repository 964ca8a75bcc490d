/*
 * Pulls the four layer sprites out of a character's asset inputs so CharacterCustomizationUI can
 * draw them. The constructor walks every asset input at once and matches each one by ID against
 * four fixed capability IDs; unmatched IDs are ignored. A matching input is cast to its typed
 * capability, and its current instance's sprite goes into the matching property. A property stays
 * null if no input provides it.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Assets.CharacterCustomization;
using System;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class CharacterSpriteExtractor
    {
        /// <summary>
        /// IDs are compared with exact string equality, so case and spelling must match the asset
        /// inputs.
        /// </summary>
        private const string _faceAssetCapabilityID = "in_face";
        private const string _bodyAssetCapabilityID = "in_base";
        private const string _hairStyleAssetCapabilityID = "in_hair_style";
        private const string _outfitAssetCapabilityID = "in_outfit";

        public CharacterSpriteExtractor(IGraphicNovelCharacter character)
        {
            ExtractCharacterSprites(character);
        }

        public Sprite FaceSprite { get; private set; }

        public Sprite BodySprite { get; private set; }

        public Sprite HairSprite { get; private set; }

        public Sprite OutfitSprite { get; private set; }

        private void ExtractCharacterSprites(IGraphicNovelCharacter character)
        {
            var assetInputs = character.AssetInputs;

            foreach (var assetInput in assetInputs)
            {
                ExtractSpriteFromAssetInput(assetInput);
            }
        }

        /// <summary>
        /// With duplicate IDs the later input wins; for body, hair and outfit even an unresolved
        /// later input overwrites an earlier sprite with null.
        /// </summary>
        private void ExtractSpriteFromAssetInput(IAssetInputCapability assetInput)
        {
            if (assetInput.ID == _faceAssetCapabilityID)
            {
                // The as cast gives null when an input has the right ID but a different type, and
                // the setters treat that like an unresolved input.
                SetFaceSpriteFromAssetInput(assetInput as IAssetInputCapability<IGraphicNovelCharacterFace>);
            }
            else if (assetInput.ID == _bodyAssetCapabilityID)
            {
                SetBodySpriteFromAssetInput(assetInput as IAssetInputCapability<IImageAssetInstance>);
            }
            else if (assetInput.ID == _hairStyleAssetCapabilityID)
            {
                SetHairSpriteFromAssetInput(assetInput as IAssetInputCapability<IImageAssetInstance>);
            }
            else if (assetInput.ID == _outfitAssetCapabilityID)
            {
                SetOutfitSpriteFromAssetInput(assetInput as IAssetInputCapability<IImageAssetInstance>);
            }
        }

        private void SetFaceSpriteFromAssetInput(IAssetInputCapability<IGraphicNovelCharacterFace> assetInput)
        {
            // Unlike the image setters, a failed face input returns without touching FaceSprite,
            // so an earlier face survives.
            if (assetInput == null || assetInput.CurrentAssetInputInstance == null)
            {
                Debug.LogErrorFormat($"Null or unresolved face asset input.", Array.Empty<object>());
                return;
            }

            // Faces expose CurrentSprite rather than the Sprite used by the image inputs below.
            FaceSprite = assetInput.CurrentAssetInputInstance.CurrentSprite;
        }

        private void SetBodySpriteFromAssetInput(IAssetInputCapability<IImageAssetInstance> assetInput)
        {
            BodySprite = GetAssetInputSprite(assetInput);
        }

        private void SetHairSpriteFromAssetInput(IAssetInputCapability<IImageAssetInstance> assetInput)
        {
            HairSprite = GetAssetInputSprite(assetInput);
        }

        private void SetOutfitSpriteFromAssetInput(IAssetInputCapability<IImageAssetInstance> assetInput)
        {
            OutfitSprite = GetAssetInputSprite(assetInput);
        }

        /// <summary>
        /// Returns null instead of throwing, so a missing layer reaches DrawCharacter as a null
        /// sprite.
        /// </summary>
        private Sprite GetAssetInputSprite(IAssetInputCapability<IImageAssetInstance> assetInput)
        {
            if (assetInput == null || assetInput.CurrentAssetInputInstance == null)
            {
                Debug.LogErrorFormat($"Null or unresolved asset input: {assetInput}", Array.Empty<object>());
                return null;
            }

            return assetInput.CurrentAssetInputInstance.Sprite;
        }
    }
}
