/*
 * Loads an asset package as a texture. The downloader first provides the package, either cached or
 * freshly downloaded, and then the file at its absolute path is read through a UnityWebRequest on
 * a coroutine. The returned promise rejects if the download fails or if a network or HTTP error
 * occurs while reading the file.
 */
using System.Collections;
using RSG;
using UnityEngine;
using UnityEngine.Networking;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.Core.Assets
{
    public class RawImageLoader : IAssetPackageLoader<Texture2D>
    {
        readonly IAssetPackageDownloader _downloader;
        
        public RawImageLoader(IAssetPackageDownloader downloader) {
            _downloader = downloader;
        }
        
        public IPromise<Texture2D> LoadAssetPackageAsync() {
            return _downloader.DownloadAssetPackageAsync().Then(
                metadata => LoadTextureFromFileAsync(metadata.AbsolutePath));
        }
        
        IPromise<Texture2D> LoadTextureFromFileAsync(string path) {
            Promise<Texture2D> promise = new Promise<Texture2D>();
            UnityRuntime.StartCoroutine(LoadTextureFromFileAsync(path, promise));
            return promise;
        }
        
        IEnumerator LoadTextureFromFileAsync(string path, Promise<Texture2D> promise) {
            // The local path is turned into a file URL because UnityWebRequestTexture reads by
            // URL.
            string url = UrlUtils.GetFileUrl(path);
            url = FileUtils.CleanFileUrl(url, "");
            
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url)) {
                // Waits until the request completes; the using block disposes of the request after
                // the promise has been settled.
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError) {
                    promise.Reject(new System.Exception("Error downloading image: " + www.error));
                }
                else {
                    DownloadHandlerTexture downloadHandler = (DownloadHandlerTexture)www.downloadHandler;
                    Texture2D texture = downloadHandler.texture;
                    promise.Resolve(texture);
                }
            }
        }
    }
}
