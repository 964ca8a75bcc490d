/*
 * Holds an AudioClip obtained through an injected loader and acts as its own content loader, so
 * callers can load the package and read the clip through one object. LoadAsync stores the loader's
 * clip, and LoadContentFromAssetPackageAsync returns it, loading first if needed. Unload frees the
 * clip, so the next load fetches it again.
 */
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class AudioAssetPackage : IAssetPackage<AudioClip>, IAssetPackageContentLoader<AudioClip>
    {
        private AudioClip _audioClip;
        private readonly IAssetPackageLoader<AudioClip> _downloader;

        /// <summary>
        /// A clip of zero length counts as not loaded, so a later LoadAsync asks the loader again.
        /// </summary>
        public bool IsLoaded => _audioClip != null && _audioClip.length > 0;

        public string ID { get; private set; }


        public AudioAssetPackage(string assetPackageID, IAssetPackageLoader<AudioClip> downloader)
        {
            ID = assetPackageID;
            _downloader = downloader;
        }

        public AudioClip RawAssetPackage => _audioClip;

        public IAssetPackage AssetPackage => this;

        public IAssetPackageContentLoaderRegistry ContentLoaderRegistry => new NullAssetPackageContentLoaderRegistry();

        public IPromise LoadAsync()
        {
            if (IsLoaded)
            {
                return Promise.Resolved();
            }

            // No request is shared here: two calls made before the first resolves each invoke the
            // loader.
            return _downloader.LoadAssetPackageAsync()
                .Then(audioClip => HandleDownloadedAudioClip(audioClip));
        }

        public void Unload()
        {
            if (_audioClip != null)
            {
                _audioClip.UnloadAudioData();
            }

            Object.Destroy(_audioClip);
            _audioClip = null;
        }

        public IPromise<AudioClip> LoadContentFromAssetPackageAsync()
        {
            if (IsLoaded)
            {
                return Promise<AudioClip>.Resolved(_audioClip);
            }
            return LoadAsync().Then(() => Promise<AudioClip>.Resolved(_audioClip));
        }

        private void HandleDownloadedAudioClip(AudioClip audioClip)
        {
            _audioClip = audioClip;
        }
    }
}
