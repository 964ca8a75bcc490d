/*
 * Loads an AudioClip of a fixed audio type from a package file. The downloader supplies a local
 * path, which becomes a file URL read by a Unity multimedia web request inside a coroutine. The
 * returned promise resolves with the decoded clip or rejects with the request's error details.
 * Nothing is cached or shared, so each call downloads and decodes again.
 */
using System;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Utils;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace ZALVITIX.Core.Assets
{
    public class AudioClipLoader : IAssetPackageLoader<AudioClip>
    {
        private readonly AudioType _audioType;
        private readonly IAssetPackageDownloader _downloader;

        public AudioClipLoader(AudioType audioType, IAssetPackageDownloader downloader)
        {
            _audioType = audioType;
            _downloader = downloader;
        }

        public IPromise<AudioClip> LoadAssetPackageAsync()
        {
            return _downloader.DownloadAssetPackageAsync()
                .Then(metadata => LoadAudioClipFromFileAsync(metadata.AbsolutePath));
        }

        private IPromise<AudioClip> LoadAudioClipFromFileAsync(string path)
        {
            Promise<AudioClip> loadDeferredPromise = new Promise<AudioClip>();
            UnityRuntime.StartCoroutine(LoadAudioClipFromFileAsync(path, loadDeferredPromise));
            return loadDeferredPromise;
        }

        private System.Collections.IEnumerator LoadAudioClipFromFileAsync(string path, Promise<AudioClip> promise)
        {
            var url = UrlUtils.GetFileUrl(path);
            using (var uwr = UnityWebRequestMultimedia.GetAudioClip(url, _audioType))
            {
                // The using block disposes the request when the coroutine leaves it, after the
                // content has been taken or the promise rejected.
                uwr.downloadHandler = new DownloadHandlerAudioClip(url, _audioType);

                yield return uwr.SendWebRequest();

                // Either error flag causes a rejection; the message carries the URL, the error
                // text and both flags.
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    promise.Reject(new Exception(GetType().Name + ": error downloading audio clip -- url = " + url + " error = " + uwr.error + " isNetworkError=" + uwr.isNetworkError + " isHttpError" + uwr.isHttpError));
                }
                else
                {
                    var audioClip = DownloadHandlerAudioClip.GetContent(uwr);
                    promise.Resolve(audioClip);
                }
            }
        }
    }
}
