/*
 * Represents one audio asset. It loads the clip through a package content loader, keeps it, and
 * hands out AudioAssetInstance objects that wrap that clip. Callers must finish InitializeAsync
 * before GetAssetInstanceAsync, because instance requests are rejected until a clip is stored.
 * LoadPackageAsync only loads the underlying package, while InitializeAsync also fetches the clip
 * from it.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class AudioAssetRepresentation : IAssetRepresentation
    {
        public string AssetID { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Depends on the clip held here, which InitializeAsync or RawAssetContent sets, not on the
        /// package state that IsPackageLoaded reports.
        /// </summary>
        public bool IsInitialized => _audioClip != null;

        public IBaseContainer<IAssetProperty> AssetProperties { get; private set; }

        public bool IsPackageLoaded => _assetPackageContentLoader.AssetPackage.IsLoaded;

        private readonly IAssetPackageContentLoader<AudioClip> _assetPackageContentLoader;

        private AudioClip _audioClip;

        public UnityEngine.Object RawAssetContent
        {
            get { return _audioClip; }
            set
            {
                // A null value or one that is not an AudioClip is ignored, and the current clip
                // stays in place.
                var audioClip = (value as AudioClip);
                if (audioClip != null)
                {
                    _audioClip = audioClip;
                }
            }
        }

        public AudioAssetRepresentation(string assetID, string name, IAssetPackageContentLoader<AudioClip> assetPackageContentLoader)
        {
            AssetID = assetID;
            Name = name;
            _assetPackageContentLoader = assetPackageContentLoader;
            AssetProperties = new BaseContainer<IAssetProperty>();
        }

        public IPromise<IAssetInstance> GetAssetInstanceAsync()
        {
            if (!IsInitialized)
            {
                return Promise<IAssetInstance>.Rejected(new Exception("Asset is not initialized. Please call InitializeAsync before GetAssetInstanceAsync"));
            }

            IAudioAssetInstance audioAssetInstance = CreateAssetInstance();

            // The instance is returned in an already resolved promise. The promise from
            // SetupAssetInstanceAsync is not chained, so InitAsync on the instance may still be
            // pending when callers receive it.
            SetupAssetInstanceAsync(audioAssetInstance);
            return Promise<IAssetInstance>.Resolved(audioAssetInstance);
        }

        public IPromise LoadPackageAsync()
        {
            return _assetPackageContentLoader.AssetPackage.LoadAsync();
        }

        public IPromise InitializeAsync()
        {
            // If loading the clip rejects, the rejection reaches the caller and no clip is stored.
            return _assetPackageContentLoader.LoadContentFromAssetPackageAsync()
                .Then((audioClip) => _audioClip = audioClip)
                .Then((instance) => Promise.Resolved());
        }

        public void UpdateAssetProperties(IEnumerable<IAssetProperty> assetProperties)
        {
            AssetProperties.Clear();
            AssetProperties.AddRange(assetProperties);
        }

        public Type GetAssetInstanceType()
        {
            return typeof(IAudioAssetInstance);
        }

        private IAudioAssetInstance CreateAssetInstance()
        {
            return new AudioAssetInstance(_audioClip);
        }

        private IPromise<IAssetInstance> SetupAssetInstanceAsync(IAudioAssetInstance assetInstance)
        {
            return assetInstance.InitAsync(AssetID, Name, AssetProperties)
                .Then(() => Promise<IAssetInstance>.Resolved(assetInstance));
        }
    }
}
