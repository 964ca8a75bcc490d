using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using RSG;
using System;
using UnityEngine;

namespace ZALVITIX.Core.Options
{
    /// <summary>
    /// The Option implementation for an image and a confirm text.
    /// </summary>
    public class ImageOption : IImageOption
    {
        private readonly Func<string> _getImageAssetID;
        private readonly Func<string> _getLocalizedConfirmText;
        private readonly Func<PremiumTier> _getPremiumTier;

        public string ID { get; private set; }

        public ITrigger Trigger { get; private set; }

        /// <summary>
        /// If this option can be taken.
        /// </summary>
        public bool IsAvailable
        {
            // Read from the trigger on every access, never cached.
            get { return Trigger.IsAvailable; }
        }

        public bool IsPremium
        {
            // IsPremium and PremiumTier each call the delegate on every access. Without a delegate
            // the option is never premium.
            get { return PremiumTier != null; }
        }

        public PremiumTier PremiumTier
        {
            get
            {
                return _getPremiumTier?.Invoke();
            }
        }

        /// <summary>
        /// The image being displayed as the option.
        /// </summary>
        public Sprite Image { get; private set; }

        /// <summary>
        /// The text written below the option.
        /// </summary>
        public string ConfirmText
        {
            get
            {
                // Without a delegate the text is empty rather than null.
                if (_getLocalizedConfirmText != null)
                {
                    return _getLocalizedConfirmText();
                }
                return string.Empty;
            }
        }

        public ImageOption(string id, ITrigger trigger, Func<string> getImageAssetID, Func<string> getLocalizedConfirmText, Func<PremiumTier> getPremiumTier = null)
        {
            ID = id;
            // Only the trigger is required, since IsAvailable reads it. The ID and the delegates
            // are stored as passed.
            if (trigger == null)
            {
                throw new ArgumentNullException("trigger");
            }
            Trigger = trigger;

            _getImageAssetID = getImageAssetID;
            _getLocalizedConfirmText = getLocalizedConfirmText;
            _getPremiumTier = getPremiumTier;
        }

        /// <summary>
        /// Initializes all images for this option. This is done async.
        /// </summary>
        /// <param name="assetInstanceSource">Source to take the instances from.</param>
        /// <returns>The promise to resolve.</returns>
        public IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            // The image asset ID is fetched here rather than in the constructor, so the delegate
            // must be non-null by the time this runs.
            return assetInstanceSource.GetInstanceAsync(_getImageAssetID()).Then(instance => SetImageAssetInstance(instance));
        }

        private void SetImageAssetInstance(IAssetInstance assetInstance)
        {
            // A non-image instance leaves Image as it was. The error is logged only if no image is
            // set afterwards.
            IImageAssetInstance imageAsset = assetInstance as IImageAssetInstance;
            if (imageAsset != null)
            {
                Image = imageAsset.Sprite;
            }
            if (Image == null)
            {
                Debug.LogError("No image found for " + this.GetType());
            }
        }
    }
}
