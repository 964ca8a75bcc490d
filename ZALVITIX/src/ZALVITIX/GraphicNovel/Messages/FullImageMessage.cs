/*
 * A blocking message that shows one full image for a fixed duration. InitializeAsync must run
 * before Image is read: it resolves the image asset through the asset source and stores its
 * sprite. When the instance is not an image asset, Image stays null and an error is logged.
 */
using System;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Messages;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Messages
{
    public class FullImageMessage : BaseMessage
    {
        /// <summary>
        /// The duration in seconds, returned by Duration for every full image regardless of its
        /// content.
        /// </summary>
        private const float ImageMessageDuration = 2;

        private Func<string> _getImageAssetID;
        private readonly Func<string, IMarker> _getMarker;

        public FullImageMessage(string id, Func<string> getImageAssetID, Func<string, IMarker> getMarker,
            SharingData sharingData = null, ITrigger trigger = null) : base(id, trigger)
        {
            _getImageAssetID = getImageAssetID;
            _getMarker = getMarker;
            SharingData = sharingData;
        }

        public override float Duration => ImageMessageDuration;

        public override bool IsBlockingMessage { get { return true; } }

        public string Size { get; private set; }

        public Sprite Image { get; private set; }

        public SharingData SharingData { get; private set; }

        public override IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            // The asset ID is taken from the delegate at initialization time, not in the
            // constructor, so it is whatever the delegate returns at that moment.
            return assetInstanceSource.GetInstanceAsync(_getImageAssetID())
                .Then(instance => SetImageAssetInstance(instance));
        }

        private void SetImageAssetInstance(IAssetInstance assetInstance)
        {
            var imageAsset = assetInstance as IImageAssetInstance;
            if (imageAsset != null)
            {
                Image = imageAsset.Sprite;
            }
            else
            {
                Debug.LogError("{0} requires an asset instance of type {1}".F(GetType(), typeof(IImageAssetInstance)));
            }
        }
    }
}
