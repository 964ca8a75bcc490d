/*
 * Blocking message that shows an image with a title and confirm text. The sprite is loaded in
 * InitializeAsync from an asset ID produced by a delegate. The title and confirm text are pulled
 * from their delegates, with marker values injected, on every read, so they follow the current
 * localization and marker state. Duration is one fixed constant rather than a value based on text.
 * Size and sharing data are passed through unchanged.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;
using UnityEngine.Serialization;

namespace ZALVITIX.Core.Messages
{
    public class ImageMessage : BaseMessage
    {
        private Func<string> _getImageAssetID;
        private readonly Func<string> _getLocalizedTitle;
        private readonly Func<string> _getLocalizedConfirmText;
        private readonly Func<string, IMarker> _getMarker;

        public override float Duration
        {
            get { return ImageMessageDuration; }
        }

        public override bool IsBlockingMessage => true;
        public string Size { get; private set; }
        /// <summary>
        /// Computed on each access: both the localized string and the marker lookups run every
        /// time.
        /// </summary>
        public string Title => TextUtils.InjectMarkerInputValues(_getLocalizedTitle(), _getMarker);
        public string ConfirmText => TextUtils.InjectMarkerInputValues(_getLocalizedConfirmText(), _getMarker);
        public Sprite Image { get; private set; }
        public SharingData SharingData { get; private set; }

        /// <summary>
        /// The same value for every image, whatever its title or size.
        /// </summary>
        private const float ImageMessageDuration = 2.0f;

        public ImageMessage(string id, Func<string> getImageAssetID, string size, Func<string> getLocalizedTitle, Func<string> getLocalizedConfirmText, 
            Func<string, IMarker> getMarker, SharingData sharingData = null, ITrigger trigger = null) : base(id, trigger)
        {
            _getImageAssetID = getImageAssetID;
            _getLocalizedTitle = getLocalizedTitle;
            _getLocalizedConfirmText = getLocalizedConfirmText;
            _getMarker = getMarker;
            Size = size;
            SharingData = sharingData;
        }

        public override IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            return assetInstanceSource.GetInstanceAsync(_getImageAssetID()).Then(instance => SetImageAssetInstance(instance));
        }

        private void SetImageAssetInstance(IAssetInstance assetInstance)
        {
            IImageAssetInstance imageAssetInstance = assetInstance as IImageAssetInstance;
            // If the instance is not an image, Image stays null and an error is logged; the
            // promise still resolves.
            if (imageAssetInstance != null)
            {
                Image = imageAssetInstance.Sprite;
            }
            else
            {
                Debug.LogError($"{GetType()} requires an asset instance of type {typeof(IImageAssetInstance)}");
            }
        }
    }
}
