/*
 * Supplies RawImageLocation instances for a location asset whose content is one sprite from an
 * asset package. InitializeAsync loads that sprite through the package content loader and keeps
 * it, and holding a sprite is what IsInitialized reports. GetAssetInstanceAsync then builds a new
 * GameObject with a SpriteRenderer and a RawImageLocation around that sprite on every call. The
 * package itself is loaded through LoadPackageAsync, and a sprite can also be handed in through
 * RawAssetContent.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Assets
{
    public class RawImageLocationRepresentation : IAssetRepresentation, IAssetPackageContent
    {
        private readonly RawImageAssetPackageContentLoader _assetPackageContentLoader;

        private readonly GameObject _prefab;

        private Sprite _sprite;

        #region IAssetRepresentation implementation

        public string AssetID { get; private set; }
        public string Name { get; private set; }
        public IBaseContainer<IAssetProperty> AssetProperties { get; private set; }
        public bool IsInitialized { get { return _sprite != null; } }

        #endregion

        #region IAssetPackageContent implementation

        public UnityEngine.Object RawAssetContent
        {
            get { return _sprite; }
            // Only a non-null Sprite is accepted. Any other value, null included, leaves the
            // current sprite in place, so this setter cannot clear it.
            set
            {
                Sprite sprite = value as Sprite;
                if (sprite != null)
                {
                    _sprite = sprite;
                }
            }
        }

        public bool IsPackageLoaded { get { return _assetPackageContentLoader.AssetPackage.IsLoaded; } }

        #endregion

        public RawImageLocationRepresentation(String assetID, String name, IEnumerable<IAssetProperty> assetProperties,
            RawImageAssetPackageContentLoader assetPackageContentLoader)
        {
            AssetID = assetID;
            Name = name;
            _assetPackageContentLoader = assetPackageContentLoader;
            AssetProperties = new BaseContainer<IAssetProperty>(assetProperties);
        }

        public IPromise InitializeAsync()
        {
            // Once a sprite is held, whether it was loaded or set through RawAssetContent, no new
            // load is made.
            if (IsInitialized)
            {
                return Promise.Resolved();
            }

            // The first Then stores the loaded sprite, and the second turns the sprite promise
            // into the plain IPromise the interface requires.
            return _assetPackageContentLoader.LoadContentFromAssetPackageAsync()
                .Then(sprite => _sprite = sprite)
                .Then(sprite => Promise.Resolved());
        }

        public IPromise<IAssetInstance> GetAssetInstanceAsync()
        {
            if (!IsInitialized)
            {
                // Calling this before InitializeAsync has resolved gives a rejected promise rather
                // than an exception.
                return Promise<IAssetInstance>.Rejected(new Exception("Asset is not initialized. Please call InitializeAsync before GetAssetInstanceAsync"));
            }

            RawImageLocation assetInstance = CreateLocationFromSprite(_sprite);

            // The instance receives this representation's AssetProperties container itself, so a
            // later UpdateAssetProperties here also reaches instances already made.
            return assetInstance.InitAsync(AssetID, Name, AssetProperties)
                .Then(() => Promise<IAssetInstance>.Resolved(assetInstance));
        }

        public Type GetAssetInstanceType()
        {
            return typeof(RawImageLocation);
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            AssetProperties.Clear();
            AssetProperties.AddRange(assetProperties);
        }

        #region IAssetPackageContent implementation

        public IPromise LoadPackageAsync()
        {
            return _assetPackageContentLoader.AssetPackage.LoadAsync();
        }

        #endregion

        #region Methods

        private RawImageLocation CreateLocationFromSprite(Sprite sprite)
        {
            GameObject locationGameObject = new GameObject();
            // The SpriteRenderer is added before RawImageLocation, because AddComponent on the
            // new, active GameObject runs RawImageLocation's Awake, which fetches the renderer.
            // The sprite is assigned after that, so the scaling in its setter finds the renderer.
            locationGameObject.AddComponent<SpriteRenderer>();

            RawImageLocation rawImageLocation = locationGameObject.AddComponent<RawImageLocation>();
            rawImageLocation.BackgroundSprite = sprite;

            return rawImageLocation;
        }

        #endregion
    }
}
