/*
 * Binds an image asset to a character avatar slot. An asset input property supplies the required
 * asset ID, and an incoming image instance is accepted only when its ID matches; its sprite is
 * then copied into Sprite. When the property reports a changed input, the class raises
 * RequiredAssetChanged with itself as the argument, so a listener can find a new instance and pass
 * it back through SetAssetInputInstance. AssetInstanceChanged fires when a different instance is
 * accepted.
 */
using ZALVITIX.Core.Assets;
using System;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class CharacterAvatar : IAssetInputCapability<IImageAssetInstance>
    {
        public const string CapabilityID = "in_avatar";
        private const string _capabilityName = "Character Avatar";

        /// <summary>
        /// Source of RequiredAssetID, which stays null while no property is set. It is replaced
        /// only through SetAssetInputProperty, which moves the change handler to the new property
        /// instead of adding a second subscription.
        /// </summary>
        private IAssetInputProperty _assetProperty;

        public CharacterAvatar(IAssetInputProperty assetProperty)
        {
            SetAssetInputProperty(assetProperty);
        }

        #region events

        public event Action<IAssetInputCapability> RequiredAssetChanged;

        public event Action AssetInstanceChanged;

        #endregion

        #region properties

        public string ID => CapabilityID;

        public string Name => _capabilityName;

        public string Type => "asset-input";

        public string RequiredAssetID => _assetProperty?.AssetID;

        public string RequiredAssetRepresentationType => "image-representation";

        public IImageAssetInstance CurrentAssetInputInstance { get; private set; }

        IAssetInstance IAssetInputCapability.CurrentAssetInputInstance => CurrentAssetInputInstance;

        public IAssetInstance ParentAssetInstance { get; set; }

        public Sprite Sprite { get; private set; }

        #endregion

        #region methods

        public void SetAssetInputProperty(IAssetInputProperty assetProperty)
        {
            // A null property is logged and ignored, so the previous property and its subscription
            // stay in place.
            if (assetProperty == null)
            {
                Debug.LogErrorFormat("Null asset property in {0}.{1}()", GetType(), nameof(SetAssetInputProperty));

                return;
            }

            if (_assetProperty != null)
            {
                _assetProperty.AssetInputChanged -= AssetProperty_AssetInputChanged;
            }

            _assetProperty = assetProperty;
            _assetProperty.AssetInputChanged += AssetProperty_AssetInputChanged;
        }

        public void SetAssetInputInstance(IAssetInstance assetInstance)
        {
            if (assetInstance is IImageAssetInstance characterFace
                && characterFace.AssetID == RequiredAssetID)
            {
                // The sprite is set before CurrentAssetInputInstance is replaced so that
                // SetSpriteFromAssetInstance can still compare the new instance against the old
                // one.
                SetSpriteFromAssetInstance(characterFace);
                CurrentAssetInputInstance = characterFace;
            }
            else
            {
                Debug.LogErrorFormat("Invalid asset instance in {0}: {1} (required type {2}, asset ID {3})",
                    GetType(), assetInstance, typeof(IImageAssetInstance), RequiredAssetID);
            }
        }

        private void SetSpriteFromAssetInstance(IImageAssetInstance assetInstance)
        {
            // True on the first instance or when the reference differs. Passing the same instance
            // again refreshes Sprite without raising AssetInstanceChanged.
            bool assetInstanceChanged = CurrentAssetInputInstance == null || assetInstance != CurrentAssetInputInstance;

            Sprite = assetInstance.Sprite;

            if (assetInstanceChanged && AssetInstanceChanged != null)
            {
                AssetInstanceChanged();
            }
        }

        private void AssetProperty_AssetInputChanged()
        {
            if (RequiredAssetChanged != null)
            {
                RequiredAssetChanged(this);
            }
        }

        #endregion
    }
}
