/*
 * Loads the sprite for one download code, from the image cache when present. Otherwise it resolves
 * a URL, downloads straight to the cache path and reads the file back. The download uses a cache
 * item from the writer whose confirmation registers the image only once the file is complete, so a
 * failed download leaves no registry entry. File loading runs as a Unity coroutine that settles a
 * promise, and a non-null sprite is kept for later calls.
 */
using System;
using System.Collections;
using System.IO;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Mobile.AdminBackend;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace ZALVITIX.Mobile.GameSparks
{
	public class GameSparksImageLoader : IImageLoader
	{
		private readonly IRemoteApiRequestSender _requestSender;
		private readonly IDownloadableCacheReader _cacheReader;
		private readonly IDownloadableCacheWriter _cacheWriter;
		private readonly string _downloadCode;

		private Sprite _downloadedSprite;

		public GameSparksImageLoader(
			IRemoteApiRequestSender requestSender, 
			IDownloadableCacheReader cacheReader, 
			IDownloadableCacheWriter cacheWriter, 
			string downloadCode)
		{
			_requestSender = requestSender;
			_cacheReader = cacheReader;
			_cacheWriter = cacheWriter;
			_downloadCode = downloadCode;
		}

		public IPromise<Sprite> GetImageAsync()
		{
			// A null result (empty code or missing texture) is stored but fails this check, so the
			// next call loads again.
			if (_downloadedSprite != null)
			{
				return Promise<Sprite>.Resolved(_downloadedSprite);
			}

			return GetSpriteForDownloadCodeAsync(_downloadCode)
				.Then(sprite => _downloadedSprite = sprite);
		}

		private IPromise<Sprite> GetSpriteForDownloadCodeAsync(string downloadCode)
		{
			if (string.IsNullOrEmpty(downloadCode))
			{
				// An empty code resolves to null rather than rejecting.
				return Promise<Sprite>.Resolved(null);
			}

			if (_cacheReader.HasCachedImageDownloadable(downloadCode))
			{
				var cachedMetadata = _cacheReader.GetCachedImage(downloadCode);
				return LoadSpriteFromFileAsync(cachedMetadata.AbsolutePath);
			}

			var urlResolver = new GameSparksUrlResolver(_requestSender, downloadCode);
			return DownloadAndCacheSpriteAsync(urlResolver, downloadCode);
		}

		private IPromise<Sprite> DownloadAndCacheSpriteAsync(IUrlResolver urlResolver, string downloadCode)
		{
			// Created before the URL is resolved so that its CachePath can be the download target.
			var cacheItem = _cacheWriter.CreateCacheItemForImage(downloadCode);
			
			return urlResolver.ResolveUrlAsync()
				.Then(url => FileDownloader.DownloadFileAsync(url, cacheItem.CachePath))
				.Then(() => cacheItem.ConfirmWriteToCache())
				.Then(() => LoadSpriteFromFileAsync(cacheItem.CachePath));
		}

		/// <summary>
		/// Bridges the coroutine to a promise: the coroutine overload below settles the promise
		/// returned here.
		/// </summary>
		private IPromise<Sprite> LoadSpriteFromFileAsync(string path)
		{
			Promise<Sprite> promise = new Promise<Sprite>();
			UnityRuntime.StartCoroutine(LoadSpriteFromFileAsync(path, promise));

			return promise;
		}

		private Sprite CreateSpriteFromTexture(Texture2D texture)
		{
			if (texture == null)
			{
				Debug.LogErrorFormat("Null texture in {0} for download code {1}", GetType().Name, _downloadCode);
				return null;
			}

			// Uses the whole texture, with the pivot at its centre.
			return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}

		private IEnumerator LoadSpriteFromFileAsync(string path, Promise<Sprite> promise)
		{
			string url = UrlUtils.GetFileUrl(path);

			// The request is disposed when the block ends, after the promise has been settled.
			using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
			{
				yield return www.SendWebRequest();

				if (www.isNetworkError || www.isHttpError)
				{
					promise.Reject(new Exception($"Error downloading image: {www.error}"));
				}
				else
				{
					var downloadHandler = www.downloadHandler;
					Texture2D texture = (downloadHandler as DownloadHandlerTexture).texture;
					Sprite sprite = CreateSpriteFromTexture(texture);

					promise.Resolve(sprite);
				}
			}
		}
	}
}
