/*
 * Holds a Texture2D obtained through an injected loader. LoadAsync asks the loader only while no
 * texture is held and stores the result. Unload destroys the texture and clears the reference, so
 * a later LoadAsync fetches it again. A loader that resolves with null leaves the package reported
 * as not loaded.
 */
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class RawImageAssetPackage : IAssetPackage<Texture2D>
    {
        private Texture2D _texture;
        private readonly IAssetPackageLoader<Texture2D> _downloader;

        public bool IsLoaded => _texture != null;

        public string ID { get; private set; }


        public RawImageAssetPackage(string assetPackageID, IAssetPackageLoader<Texture2D> downloader)
        {
            ID = assetPackageID;
            _downloader = downloader;
        }

        public Texture2D RawAssetPackage => _texture;

        public IAssetPackageContentLoaderRegistry ContentLoaderRegistry => new NullAssetPackageContentLoaderRegistry();   

        public IPromise LoadAsync()
        {
            if (IsLoaded)
            {
                return Promise.Resolved();
            }

            return _downloader.LoadAssetPackageAsync()
                .Then(texture => HandleDownloadedTexture(texture));
        }

        public void Unload()
        {
            Object.Destroy(_texture);
            _texture = null;
        }

        private void HandleDownloadedTexture(Texture2D texture)
        {
            _texture = texture;
        }
    }
}
