/*
 * Represents one image asset. It gets a Sprite through a package content loader and falls back to
 * a placeholder instance's sprite when loading fails. It creates ImageAssetInstance objects around
 * the stored sprite. InitializeAsync must complete before GetAssetInstanceAsync, which rejects
 * while no sprite is held. LoadPackageAsync only loads the package, while InitializeAsync also
 * extracts the sprite.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class ImageAssetRepresentation : IAssetRepresentation, IAssetPackageContent
    {
        public string AssetID { get; private set; }

        public string Name { get; private set; }

        public bool IsInitialized => _sprite != null;

        public IBaseContainer<IAssetProperty> AssetProperties { get; private set; }

        public bool IsPackageLoaded => _assetPackageContentLoader.AssetPackage.IsLoaded;

        private readonly IAssetPackageContentLoader<Sprite> _assetPackageContentLoader;
        /// <summary>
        /// Called only when content loading rejects; the instance it returns supplies the fallback
        /// sprite.
        /// </summary>
        private readonly Func<IImageAssetInstance> _getPlaceholder;
        private Sprite _sprite;

        public UnityEngine.Object RawAssetContent
        {
            get { return _sprite; }
            set
            {
                // A null value or one that is not a Sprite leaves the current sprite unchanged.
                var sprite = (value as Sprite);
                if (sprite != null)
                {
                    _sprite = sprite;
                }
            }
        }

        public ImageAssetRepresentation(
            string assetID,
            string name,
            IAssetPackageContentLoader<Sprite> assetPackageContentLoader,
            Func<IImageAssetInstance> getPlaceholder)
        {
            AssetID = assetID;
            Name = name;
            _assetPackageContentLoader = assetPackageContentLoader;
            _getPlaceholder = getPlaceholder;
            // The property container starts empty. UpdateAssetProperties replaces its contents,
            // and each new instance receives it in InitAsync.
            AssetProperties = new BaseContainer<IAssetProperty>();
        }

        public IPromise<IAssetInstance> GetAssetInstanceAsync()
        {
            if (!IsInitialized)
            {
                return Promise<IAssetInstance>.Rejected(new Exception("Asset is not initialized. Please call InitializeAsync before GetAssetInstanceAsync"));
            }

            IImageAssetInstance imageAssetInstance = CreateAssetInstance();

            // Setup is started but not chained, so the resolved instance may reach callers before
            // its InitAsync completes.
            SetupAssetInstanceAsync(imageAssetInstance);
            return Promise<IAssetInstance>.Resolved(imageAssetInstance);
        }

        public IPromise LoadPackageAsync()
        {
            return _assetPackageContentLoader.AssetPackage.LoadAsync();
        }

        public IPromise InitializeAsync()
        {
            // A rejected load becomes success with the placeholder's Sprite, so the returned
            // promise resolves. If the loader resolves with null, or the placeholder's Sprite is
            // null, _sprite stays null and IsInitialized remains false.
            return _assetPackageContentLoader.LoadContentFromAssetPackageAsync()
                .Catch(ex => _getPlaceholder().Sprite)
                .Then((sprite) => _sprite = sprite)
                .Then((sprite) => Promise.Resolved());
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            AssetProperties.Clear();
            AssetProperties.AddRange(assetProperties);
        }

        public Type GetAssetInstanceType()
        {
            return typeof(IImageAssetInstance);
        }

        private IPromise<IAssetInstance> SetupAssetInstanceAsync(IImageAssetInstance assetInstance)
        {
            return assetInstance.InitAsync(AssetID, Name, AssetProperties)
                .Then(() => Promise<IAssetInstance>.Resolved(assetInstance));
        }

        private IImageAssetInstance CreateAssetInstance()
        {
            return new ImageAssetInstance(_sprite);
        }
    }
}
