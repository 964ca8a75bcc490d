/*
 * A MonoBehaviour that shows an image asset instance through a SpriteRenderer and follows an asset
 * input property that names the required asset ID. Changes to that property are forwarded as
 * RequiredAssetChanged, so other code can fetch the new instance and pass it back through
 * SetAssetInputInstance. That method accepts only an IImageAssetInstance whose AssetID matches the
 * property's. An accepted instance has its sprite and a uniform scale applied, and
 * AssetInstanceChanged is raised when it differs from the previous instance.
 */
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// Image renderer, that will use a IImageAssetInstance as input from an asset property
    /// </summary>
    public class ImageAssetInputCapability : MonoBehaviour, IAssetInputCapability<IImageAssetInstance>
    {
        [SerializeField] private SpriteRenderer _spriteRenderer;

        [SerializeField] private string _capabilityID;
        [SerializeField] private string _capabilityName;

        /// <summary>
        /// Applied as a uniform local scale to the renderer's transform each time a sprite is set;
        /// a value of 1 leaves the transform unscaled.
        /// </summary>
        [SerializeField] private float _spriteScaling = 1f;

        private IAssetInputProperty _assetProperty;

        public string ID => _capabilityID;
        public string Name => _capabilityName;
        public string Type => "asset-input";

        /// <summary>
        /// Null until SetAssetInputProperty has been called; SetAssetInputInstance compares
        /// incoming instances against this ID.
        /// </summary>
        public string RequiredAssetID => _assetProperty?.AssetID;

        public string RequiredAssetRepresentationType => "image-representation";

        public IImageAssetInstance CurrentAssetInputInstance { get; private set; }
        IAssetInstance IAssetInputCapability.CurrentAssetInputInstance => CurrentAssetInputInstance;

        public IAssetInstance ParentAssetInstance { get; set; }

        public event System.Action AssetInstanceChanged;
        public event System.Action<IAssetInputCapability> RequiredAssetChanged;

        public void SetAssetInputProperty(IAssetInputProperty assetProperty)
        {
            if (assetProperty == null)
            {
                Debug.LogErrorFormat("Null asset property in {0}.{1}()", GetType(), nameof(SetAssetInputProperty));
                return;
            }

            // Unsubscribing stops the old property's changes from still raising
            // RequiredAssetChanged after the switch.
            if (_assetProperty != null)
            {
                // Remove reference to previous asset property
                _assetProperty.AssetInputChanged -= AssetProperty_AssetInputChanged;
            }

            _assetProperty = assetProperty;
            _assetProperty.AssetInputChanged += AssetProperty_AssetInputChanged;
        }

        public void SetAssetInputInstance(IAssetInstance assetInstance)
        {
            if (_spriteRenderer == null)
            {
                Debug.LogErrorFormat("Cannot set asset instance in {0}: renderer not initialized", GetType().Name);
                return;
            }

            var imageAssetInstance = assetInstance as IImageAssetInstance;
            // Before any property is set, RequiredAssetID is null, so only an instance whose
            // AssetID is also null passes this check.
            if (imageAssetInstance == null || imageAssetInstance.AssetID != RequiredAssetID)
            {
                Debug.LogErrorFormat("Invalid asset instance in {0}: {1} (required type {2}, asset ID {3})",
                    GetType(), assetInstance, typeof(IImageAssetInstance), RequiredAssetID);
                return;
            }

            SetSpriteFromAssetInstance(imageAssetInstance);
        }

        private void SetSpriteFromAssetInstance(IImageAssetInstance assetInstance)
        {
            // hasChanged is computed before CurrentAssetInputInstance is replaced by the new
            // instance.
            bool hasChanged = CurrentAssetInputInstance == null || assetInstance != CurrentAssetInputInstance;
            CurrentAssetInputInstance = assetInstance;

            _spriteRenderer.sprite = assetInstance.Sprite;
            _spriteRenderer.transform.localScale = Vector3.one * _spriteScaling;

            if (hasChanged)
            {
                AssetInstanceChanged?.Invoke();
            }
        }

        private void AssetProperty_AssetInputChanged()
        {
            RequiredAssetChanged?.Invoke(this);
        }
    }
}
