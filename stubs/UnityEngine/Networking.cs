// Stand-in for the Unity engine (outside code): WWW, WWWForm, UnityWebRequest and its download
// handlers, and AssetBundle. Requests are made at once, over file:// (the disk) or http(s):// (an
// HttpClient), so a request is done when the code first looks at it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class Transport
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        internal sealed class Response
        {
            public long code;
            public byte[] data = new byte[0];
            public string error;
            public bool networkError;
            public Dictionary<string, string> headers = new Dictionary<string, string>();
        }

        internal static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(new Uri(url).LocalPath);
            if (!url.Contains("://")) return url;
            return null;
        }

        internal static Response Send(string url, string method, byte[] body, IDictionary<string, string> headers, string contentType)
        {
            var response = new Response();
            try
            {
                var path = LocalPath(url);
                if (path != null)
                {
                    if (File.Exists(path))
                    {
                        response.data = File.ReadAllBytes(path);
                        response.code = 0;
                    }
                    else
                    {
                        response.networkError = true;
                        response.error = "Cannot connect to destination host";
                    }
                    return response;
                }
                foreach (var host in Engine.HostAddresses)
                    if (url.StartsWith(host.Key + "/", StringComparison.OrdinalIgnoreCase) || string.Equals(url, host.Key, StringComparison.OrdinalIgnoreCase))
                        url = host.Value + url.Substring(host.Key.Length);
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (var result = Client.Send(request))
                {
                    response.code = (long)result.StatusCode;
                    response.data = result.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    foreach (var h in result.Headers) response.headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    if (response.code >= 400) response.error = "HTTP/1.1 " + response.code + " " + result.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                response.networkError = true;
                response.error = e.InnerException?.Message ?? e.Message;
            }
            return response;
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var parts = new List<string>();
                foreach (var f in _fields) parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Transport.Response _response;
        private AssetBundle _assetBundle;
        private Texture2D _texture;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        /// <summary>
        /// The request runs to completion inside the constructor, so isDone is always true and
        /// progress is 1. Unity's WWW downloads in the background while a coroutine yields on it.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            string contentType = null;
            if (headers != null) headers.TryGetValue("Content-Type", out contentType);
            _response = Transport.Send(url, postData == null ? "GET" : "POST", postData, headers, contentType);
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so every call downloads again. Unity
        /// reuses a cached bundle of the same version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public override bool keepWaiting { get { return false; } }

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get { return _response.error; } }
        public byte[] bytes { get { return _response.data; } }
        public string text { get { return Encoding.UTF8.GetString(_response.data); } }

        public Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(_response.data);
                }
                return _texture;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (_assetBundle == null && _response.error == null) _assetBundle = AssetBundle.Open(url);
                return _assetBundle;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A bundle here is a file whose name names it; its assets are the builders the host
    /// registered in Engine.Assets under "&lt;bundle&gt;/&lt;asset&gt;" or the asset's name, and missing art is a
    /// blank placeholder.</summary>
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> _loaded = new List<AssetBundle>();

        internal static AssetBundle Open(string pathOrUrl)
        {
            var path = Transport.LocalPath(pathOrUrl) ?? pathOrUrl;
            var bundleName = Path.GetFileName(path);
            if (_loaded.Exists(b => b.name == bundleName))
            {
                Debug.LogError("The AssetBundle '" + pathOrUrl + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { name = bundleName };
            _loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? Open(path) : null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
        }

        public Object mainAsset { get { return LoadAsset(name, typeof(Object)); } }

        /// <summary>
        /// An asset found under neither key yields a placeholder from Resources, never null. Unity
        /// returns null for an asset that is not in the bundle.
        /// </summary>
        public Object LoadAsset(string assetName, Type type)
        {
            return Engine.LoadRegisteredAsset(name + "/" + assetName, type)
                ?? Engine.LoadRegisteredAsset(assetName, type)
                ?? Resources.Placeholder(assetName, type);
        }

        public T LoadAsset<T>(string assetName) where T : Object
        {
            return LoadAsset(assetName, typeof(T)) as T;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : Object
        {
            return new AssetBundleRequest { asset = LoadAsset<T>(assetName) };
        }

        /// <summary>
        /// Returns at most the one asset named after the bundle, where Unity returns every asset it
        /// contains.
        /// </summary>
        public T[] LoadAllAssets<T>() where T : Object
        {
            var asset = LoadAsset<T>(name);
            return asset != null ? new[] { asset } : new T[0];
        }

        public AssetBundleRequest LoadAssetAsync(string assetName, Type type)
        {
            return new AssetBundleRequest { asset = LoadAsset(assetName, type) };
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets<Object>();
        }

        /// <summary>
        /// The argument is ignored and no loaded asset is destroyed; only the bundle's name is
        /// freed so it can be opened again. Unity destroys the loaded objects when the argument is
        /// true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            _loaded.Remove(this);
        }

        internal static void Reset()
        {
            _loaded.Clear();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] _data = new byte[0];

        public byte[] data { get { return _data; } }
        public string text { get { return Encoding.UTF8.GetString(_data); } }
        public bool isDone { get; internal set; }

        internal virtual void Receive(byte[] bytes)
        {
            _data = bytes;
            isDone = true;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string _path;

        public DownloadHandlerFile(string path)
        {
            _path = path;
        }

        internal override void Receive(byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            File.WriteAllBytes(_path, bytes);
            isDone = true;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>Stand-in: the texture is named after the file it was fetched from.</summary>
        internal string _url;

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(_data);
                if (_url != null) t.name = Path.GetFileNameWithoutExtension(_url);
                return t;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string _url;

        /// <summary>
        /// The audio type is ignored and nothing is decoded. The clip is an empty one named after
        /// the URL's file, where Unity decodes the downloaded data.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            _url = url;
        }

        public AudioClip audioClip
        {
            get { return new AudioClip { name = Path.GetFileNameWithoutExtension(_url) }; }
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] _data;

        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            _data = data;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private Transport.Response _response;

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return request;
        }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>
        /// Never read. Every request uses the fixed 30-second HttpClient timeout, instead of
        /// Unity's per-request value, where 0 means no timeout.
        /// </summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone { get { return _response != null; } }
        public bool isNetworkError { get { return _response != null && _response.networkError; } }
        public bool isHttpError { get { return _response != null && !_response.networkError && _response.code >= 400; } }
        public string error { get { return _response?.error; } }

        /// <summary>
        /// Sends and finishes before returning, unlike Unity, which returns while the request is
        /// still in flight. On any error, including an HTTP status of 400 or more, the download
        /// handler receives nothing, whereas Unity still hands it the response body.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _response = Transport.Send(url, method, uploadHandler?._data, _headers, uploadHandler?.contentType);
            if (downloadHandler != null && _response.error == null) downloadHandler.Receive(_response.data);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        /// <summary>
        /// Does nothing, since a request here is already finished once it is sent.
        /// </summary>
        public void Abort()
        {
        }

        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture { _url = uri }, null);
        }

        /// <summary>
        /// The nonReadable flag is ignored.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return GetTexture(uri);
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
        }
    }
}
