/*
 * Supplies a sprite for an image URL. It loads the sprite from the local image cache when present
 * and otherwise downloads the image into a cache slot first. The download code derived from the
 * URL in the constructor keys the cache. The first non-null sprite is kept in a field so later
 * calls resolve without any I/O. Every file becomes a sprite through a coroutine that reads it by
 * file URL with UnityWebRequestTexture and settles a promise created beforehand.
 */
using System;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.GameSparks;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace PELRIMEX.Adapter
{
    public class PELRIMEXImageLoader : IImageLoader
    {
        private readonly IDownloadableCacheReader _cacheReader;
        private readonly IDownloadableCacheWriter _cacheWriter;
        
        private readonly string _downloadUrl;
        private readonly string _downloadCode;
        /// <summary>
        /// Set after each load. A null result leaves it null, so later calls try the load again.
        /// </summary>
        private Sprite _downloadedSprite;

        public PELRIMEXImageLoader(string downloadUrl, IDownloadableCacheReader cacheReader, IDownloadableCacheWriter cacheWriter)
        {
            this._cacheReader = cacheReader;
            this._cacheWriter = cacheWriter;

            this._downloadUrl = downloadUrl;
            this._downloadCode = GetDownloadCode(downloadUrl);
        }

        public IPromise<Sprite> GetImageAsync()
        {
            if (this._downloadedSprite != null)
            {
                return Promise<Sprite>.Resolved(this._downloadedSprite);
            }

            return this.GetSpriteForDownloadCodeAsync(this._downloadCode)
                .Then(sprite => this._downloadedSprite = sprite);
        }

        private IPromise<Sprite> GetSpriteForDownloadCodeAsync(string downloadCode)
        {
            // An empty code, from an empty or null URL, resolves with a null sprite rather than
            // failing.
            if (string.IsNullOrEmpty(downloadCode))
            {
                return Promise<Sprite>.Resolved(null);
            }

            if (_cacheReader.HasCachedImageDownloadable(downloadCode))
            {
                ImageDownloadableMetadata metadata = _cacheReader.GetCachedImage(downloadCode);
                IPromise<Sprite> loadTask = this.LoadSpriteFromFileAsync(metadata.AbsolutePath);
                return loadTask;
            }

            return DownloadAndCacheSpriteAsync(this._downloadUrl, downloadCode);
        }

        private IPromise<Sprite> DownloadAndCacheSpriteAsync(string url, string downloadCode)
        {
            // The cache item supplies the target path. ConfirmWriteToCache runs only after the
            // download resolves, and the sprite is then read back from that same path.
            ImageDownloadableCacheItem cacheItem = this._cacheWriter.CreateCacheItemForImage(downloadCode);
            return FileDownloader
                .DownloadFileAsync(url, cacheItem.CachePath)
                .Then(() => cacheItem.ConfirmWriteToCache())
                .Then(() => this.LoadSpriteFromFileAsync(cacheItem.CachePath));
        }

        private IPromise<Sprite> LoadSpriteFromFileAsync(string path)
        {
            Promise<Sprite> loadTask = new Promise<Sprite>();
            // UnityRuntime hosts the coroutine since this class has no MonoBehaviour base. The
            // promise is returned before the coroutine settles it.
            UnityRuntime.StartCoroutine(this.LoadSpriteFromFileAsync(path, loadTask));
            return loadTask;
        }

        private Sprite CreateSpriteFromTexture(Texture2D texture)
        {
            if (texture == null)
            {
                Debug.LogErrorFormat("Null texture in {0} for download code {1}", this.GetType().Name, this._downloadCode);
                return null;
            }

            // The rect spans the whole texture and the pivot (0.5, 0.5) is its centre.
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        // Sets an image to a sprite on complete
        private System.Collections.IEnumerator LoadSpriteFromFileAsync(string path, Promise<Sprite> promise)
        {
            string url = UrlUtils.GetFileUrl(path);
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
            {
                // Yields until the request completes. The using block disposes the request after
                // either branch has settled the promise.
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    promise.Reject(new Exception("Error downloading image: " + www.error));
                }
                else
                {
                    var handler = (DownloadHandlerTexture)www.downloadHandler;
                    Texture2D texture = handler.texture;
                    Sprite sprite = this.CreateSpriteFromTexture(texture);
                    promise.Resolve(sprite);
                }
            }
        }

        /// <summary>
        /// Same derivation as the episode downloader's: ".../covers/ep12.png" gives "ep12". Here an
        /// empty URL returns an empty code without logging.
        /// </summary>
        private string GetDownloadCode(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            int start = url.LastIndexOf("/") + 1;
            int end = url.LastIndexOf(".");
            if (end < start)
            {
                end = url.Length;
            }
            string code = url.Substring(start, end - start);
            return code;
        }
    }

}
