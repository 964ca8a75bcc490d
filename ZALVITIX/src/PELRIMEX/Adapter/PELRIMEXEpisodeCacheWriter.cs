/*
 * Unpacks episode zip archives into a per-episode cache directory under the root path and records
 * their metadata in an optional registry. It then schedules the episode's asset packages on a
 * shared multi-threaded download manager. Each download entry point resets the manager, queues
 * tasks and replaces `_cachePromise`. The manager's success and failure events, subscribed once in
 * the constructor, update `_cacheCount` and progress and settle that promise. The "all" pass
 * leaves unlisted packages in `_dictAssetPackageInfo`, and the "other" pass downloads exactly
 * those, so it must run after the "all" pass for the same episode.
 */
using System;
using System.IO;
using RSG;
using ZALVITIX.Core;
using ZALVITIX.Core.Utils;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IO;

using UnityEngine;
using System.Collections.Generic;

using System.Diagnostics;
using Debug = UnityEngine.Debug;
namespace PELRIMEX.Adapter
{


    /// <summary>
    /// Resolved download details for one asset package, kept between the "all" download pass and
    /// the later "other" pass.
    /// </summary>
    public class AssetPackageInfo
    {
        public string id;
        public string type;
        public string url;
        public Timestamp timestamp;
    }

	public class PELRIMEXEpisodeCacheWriter : IEpisodeCacheWriter, IProgressItemLoader 
	{
		/// <summary>
		/// Prefix of the temporary unzip folder name; a UTC file-time number is appended directly
		/// to it, not as a subfolder.
		/// </summary>
		private const string _tempUnzipDirectoryPrefix = "TempUnzip_";

		private readonly string 				_rootPath;
		private readonly string 				_episodesDirectory;
		private readonly string 				_episodeConfigFileName;
		private readonly string 				_platformName;

		private readonly IAssetPackageCacheReader _assetPackageCacheReader;
		private readonly IAssetPackageCacheWriter _assetPackageCacheWriter;
		/// <summary>
		/// Optional; when null, cached episodes are not recorded and ClearCache does nothing.
		/// </summary>
		private readonly IBaseContainer<EpisodeMetadata> _episodeRegistry;

		private readonly IJsonDeserializer<IUrlResolver> _urlResolverDeserializer;
		
		/// <summary>
		/// Number of tasks in the current batch, the denominator of progress; `_cacheCount` counts
		/// successes in that batch.
		/// </summary>
		private int 			_assetCount = 0;
        private int 			_cacheCount = 0;
		/// <summary>
		/// Metadata of the most recently unpacked episode; every download pass resolves with this
		/// value, so it is null until an episode has been cached by this instance.
		/// </summary>
		private EpisodeMetadata _episodeMetadata;

		/// <summary>
		/// Promise for the current download batch only; each download method replaces it, and the
		/// event handlers ignore events once it is no longer pending.
		/// </summary>
		private RSG.Promise<EpisodeMetadata> _cachePromise;

		/// <summary>
		/// Process-wide singleton shared with other users, so its events may also report tasks this
		/// instance did not queue.
		/// </summary>
		private PELRIMEXAssetPackageDownloadManager _downloadManager;

		/// <summary>
		/// Filled by the "all" pass with packages whose URL resolved; entries named in the
		/// requested list are removed once queued, leaving the rest for the "other" pass.
		/// </summary>
		private Dictionary<string, AssetPackageInfo> _dictAssetPackageInfo = new Dictionary<string, AssetPackageInfo>();

		private Stopwatch sw = new Stopwatch();

		public PELRIMEXEpisodeCacheWriter(
			EpisodeCacheWriter.Settings settings,
			IAssetPackageCacheReader assetPackageCacheReader,
			IAssetPackageCacheWriter assetPackageCacheWriter, 
			IJsonDeserializer<IUrlResolver> urlResolverDeserializer,
            IBaseContainer<EpisodeMetadata> episodeRegistry = null)
		{
			_rootPath = settings.RootPath;
			_episodesDirectory = settings.EpisodesDirectory;
			_episodeConfigFileName = settings.EpisodeConfigFileName;
			_platformName = settings.PlatformName;

			_assetPackageCacheReader = assetPackageCacheReader;
			_assetPackageCacheWriter = assetPackageCacheWriter;
			_urlResolverDeserializer = urlResolverDeserializer;
			_episodeRegistry = episodeRegistry;

			// Subscribing here means handlers stay attached for the object's lifetime and react to
			// every batch the singleton runs.
			_downloadManager = Singleton<PELRIMEXAssetPackageDownloadManager>.Instance;
			_downloadManager.OneTaskSuccessEvent += OnOneTaskSuccess;
			_downloadManager.OneTaskFailedEvent += OnOneTaskFailed;

			// Ensures the episodes directory exists so a later Directory.Move into it has a parent
			// folder.
			CheckDirectory();
		}

		/************
        Public APIs
        *************/

		public bool IsAlwaysRequired { get { return false; } }

        public float LoadingWeight { get { return 3; } }

        public float CurrentLoadingProgress { get; private set; }

        public event Action<IProgressItemLoader, LoadingStartedEventArgs> LoadingStarted;

        public event Action<IProgressItemLoader, ItemLoadingEventArgs> ItemLoading;

        public event Action<IProgressItemLoader, ItemLoadedEventArgs> ItemLoaded;

        public event Action<IProgressItemLoader, LoadingFinishedEventArgs> LoadingFinished;

        // 下载下来的完整资源压缩包
        public IPromise<EpisodeMetadata> CacheEpisodeAndAssetsAsync(string episodeZipPath)
	    {
		    // Unzips to a fresh temporary folder first, so an existing cached copy is replaced
		    // only after the episode ID and version have been checked.
		    var tempUnzipPath = GenerateTempUnzipDirectoryAbsolutePath();
            
		    ZipUtils.Unzip(episodeZipPath, tempUnzipPath);
		    // The archive is deleted right after extraction, before any validation, so a rejected
		    // episode cannot be retried from the same file.
		    File.Delete(episodeZipPath);

		    return CacheUnzippedEpisodeAsync(tempUnzipPath);
	    }

        // 加载本地episode文件
        public IPromise<EpisodeMetadata> CacheEpisodeFileAsync(string episodeZipPath)
        {
            var tempUnzipPath = GenerateTempUnzipDirectoryAbsolutePath();

            ZipUtils.Unzip(episodeZipPath, tempUnzipPath);
            File.Delete(episodeZipPath);

            return CacheUnzippedEpisodeAsync(tempUnzipPath);
        }

        // 获取必要资源包
		public IPromise<EpisodeMetadata> CacheEpisodePrepareAssetsAsync(PELRIMEXEpisode episode) 
		{
			// Reads the package list from the already unpacked episode, so the episode must have
			// been cached first.
			string unzippedEpisodePath = GetUnzippedEpisodeAbsolutePath(episode.ID);
			return DownloadEpisodePartialAssetsMultiThread(unzippedEpisodePath, episode.GetPrepareAssetPackageIDList(), episode.GetAllAssetPackageIDList());
		}

        // 获取全部资源包
		public IPromise<EpisodeMetadata> CacheEpisodeAllAssetsAsync(PELRIMEXEpisode episode)
		{
			string unzippedEpisodePath = GetUnzippedEpisodeAbsolutePath(episode.ID);
			return DownloadEpisodeAllAssetsMultiThread(unzippedEpisodePath, episode.GetAllAssetPackageIDList());
		}

        // 获取其余（非必要）的资源包
		public IPromise<EpisodeMetadata> CacheEpisodeOtherAssetsAsync(PELRIMEXEpisode episode)
		{
			string unzippedEpisodePath = GetUnzippedEpisodeAbsolutePath(episode.ID);
			return DownloadEpisodeOtherAssetsMultiThread(unzippedEpisodePath, episode.GetAllAssetPackageIDList());
		}

        // 从内存中的zip数据缓存episode
		public IPromise<EpisodeMetadata> CacheEpisodeAndAssetsAsync(byte[] episodeZipBuffer)
		{
			var tempUnzipPath = GenerateTempUnzipDirectoryAbsolutePath();
			// Unlike the path overloads, there is no source file to delete here.
			ZipUtils.Unzip(episodeZipBuffer, tempUnzipPath);
			return CacheUnzippedEpisodeAsync(tempUnzipPath);
		}

        // 处理zip包，生成缓存存储在本地
		private IPromise<EpisodeMetadata> CacheUnzippedEpisodeAsync(string tempUnzipPath)
		{
			// The version is checked before the ID; an incompatible version rejects without
			// reading the ID or touching the cache.
			string formatVersion = ReadEpisodeFormatVersion(tempUnzipPath);
			if(!EpisodeVersions.IsVersionCompatible(formatVersion))
				return Promise<EpisodeMetadata>.Rejected(new InvalidEpisodeFormatVersionException(formatVersion));

			var id = ReadEpisodeID(tempUnzipPath);
			if(string.IsNullOrEmpty(id)) 
				return Promise<EpisodeMetadata>.Rejected(new Exception("Failed to read episode ID from zip file."));
			// Rejects IDs whose folder would not sit directly inside the episodes directory, e.g.
			// an ID containing a separator or "..".
			if(!IsEpisodeDirectoryInCache(id))
				return Promise<EpisodeMetadata>.Rejected(new Exception($"Invalid episode ID in zip file: {id}"));

			string unzippedEpisodePath = GetUnzippedEpisodeAbsolutePath(id);
			// Any older copy is removed first because Directory.Move requires that the destination
			// not exist.
			if (Directory.Exists(unzippedEpisodePath))
                Directory.Delete(unzippedEpisodePath, true);
			Directory.Move(tempUnzipPath, unzippedEpisodePath);

			Debug.Log($"Saving episode {id} to cache directory {unzippedEpisodePath}");
			// The second argument is always empty, and the timestamp is the cache time, not the
			// package time.
			_episodeMetadata = new EpisodeMetadata(
				id,
				string.Empty,
				Timestamp.UtcNow,
				formatVersion,
				GetUnzippedEpisodeRelativePath(id),
				GetUnzippedEpisodeUrl(id));
			if(_episodeRegistry != null)  _episodeRegistry.Add(_episodeMetadata);

			return Promise<EpisodeMetadata>.Resolved(_episodeMetadata);
		}

        // 清缓存
		public void ClearCache()
		{
			// Only episodes recorded in the registry are deleted; folders written without a
			// registry stay on disk.
			if (_episodeRegistry == null) return;
			foreach (var episode in _episodeRegistry)
			{
				string unzippedEpisodePath = GetUnzippedEpisodeAbsolutePath(episode.ID);
				if(Directory.Exists(unzippedEpisodePath))
					Directory.Delete(unzippedEpisodePath, true);
			}
			_episodeRegistry.Clear();
		}

        // 多线程下载必要资源包
		private IPromise<EpisodeMetadata> DownloadEpisodePartialAssetsMultiThread(string episodePath, List<string> prepareAssetPackageIDs, List<string> allAssetPackageIDs)
		{
            int threadCount = Environment.ProcessorCount;
            // Leaves one core free but never goes below one thread, e.g. 8 cores give 7 threads
            // and 1 core gives 1.
            threadCount = Mathf.Max(1, threadCount - 1);
            Singleton<PELRIMEXAssetPackageDownloadManager>.Instance.SetThreadCount(threadCount);

            //初始化_cachePromise
            _cachePromise = new RSG.Promise<EpisodeMetadata>();

            if (prepareAssetPackageIDs == null || prepareAssetPackageIDs.Count<=0)
            {
                Debug.Log(">>> No need to download partical assets. <<<");
                // An empty or null list resolves at once without reading the package config or
                // raising loading events.
                _cachePromise.Resolve(_episodeMetadata);
                return _cachePromise;
            }

            //遍历获取本地episode对应的配置文件, 里面体现所里有的json包的地址URL
            var assetPackageJsonArray = ReadEpisodeAssetPackagesJsonArray(episodePath);
            _assetCount = 0;
            _cacheCount = 0;
            _downloadManager.Reset();
            foreach (var assetPackageJson in assetPackageJsonArray)
            {
                var assetPackageID = assetPackageJson.Value<string>("id");
                // Only packages named in the prepare list are queued; all others are skipped.
                if (!prepareAssetPackageIDs.Contains(assetPackageID)) continue;

                var assetPackageType = assetPackageJson.Value<string>("type");

                var platformUrlJson = ReadPlatformUrlJson(assetPackageJson);
                if (platformUrlJson != null)
                {
                    var timestamp = ReadTimestampFromPlatformUrlJson(platformUrlJson);
                    var urlResolver = _urlResolverDeserializer.FromJson(platformUrlJson);
                    urlResolver.ResolveUrlAsync().Then(url =>
                    {
                        // The task is queued only when the resolver's promise completes, so the
                        // count read after the loop includes only tasks added by then.
                        AddTaskToDownloadManager(url, assetPackageID, assetPackageType, timestamp);
                    });
                }
                else
                {
                    // A package with neither a platform entry nor a default throws synchronously
                    // instead of returning a rejected promise.
                    throw new Exception($"Asset package {assetPackageID} has no download URL for current platform {TargetPlatform.GetName(Application.platform)}.");
                }
            }


            // Progress is measured against this count; OnLoadingStarted, which resets progress to
            // 0 and raises LoadingStarted, is called only in this partial pass.
            _assetCount = _downloadManager.GetTaskCount();
            OnLoadingStarted(_assetCount);
            Debug.Log(">>> Start Partial download task:" + _assetCount.ToString());

            if (_assetCount > 0)
            {
                _downloadManager.StartAllTask();
            }
            else
            {
                Debug.Log("DownloadEpisodePartialAssetsMultiThread -> There is no task to download.");
                //没有要开始的下载任务，表名这个episode中所有必要的资源包已经至少被下载过一次，以后缓存足够，可以直接返回了
                _cachePromise.Resolve(_episodeMetadata);
            }

            return _cachePromise;
        }

        // 多线程下载所有资源
		private IPromise<EpisodeMetadata> DownloadEpisodeAllAssetsMultiThread(string episodePath, List<string> allAssetPackageIDs)
		{
            int threadCount = Environment.ProcessorCount;
            // Same thread rule as the partial pass: processor count minus one, at least one.
            threadCount = Mathf.Max(1, threadCount - 1);
            Singleton<PELRIMEXAssetPackageDownloadManager>.Instance.SetThreadCount(threadCount);

            //遍历获取本地episode对应的配置文件, 里面体现所里有的json包的地址URL
            var assetPackageJsonArray = ReadEpisodeAssetPackagesJsonArray(episodePath);
            _cacheCount = 0;
            _downloadManager.Reset();
            // Starting clean means `_dictAssetPackageInfo` holds only this episode's packages,
            // which the "other" pass depends on.
            _dictAssetPackageInfo.Clear();
            foreach (var assetPackageJson in assetPackageJsonArray)
            {
                var assetPackageID = assetPackageJson.Value<string>("id");

                var assetPackageType = assetPackageJson.Value<string>("type");

                var platformUrlJson = ReadPlatformUrlJson(assetPackageJson);
                if (platformUrlJson != null)
                {
                    var timestamp = ReadTimestampFromPlatformUrlJson(platformUrlJson);
                    var urlResolver = _urlResolverDeserializer.FromJson(platformUrlJson);
                    urlResolver.ResolveUrlAsync().Then(url =>
                    {
                        // Packages whose URL resolves to empty are left out of the dictionary and
                        // are never downloaded by either pass.
                        if(!string.IsNullOrEmpty(url))
                        {
                            AssetPackageInfo info = new AssetPackageInfo()
                            {
                                id = assetPackageID,
                                type = assetPackageType,
                                url = url,
                                timestamp = timestamp
                            };
                            // Add throws on a duplicate ID, so a package list with repeated IDs
                            // fails here.
                            _dictAssetPackageInfo.Add(info.id, info);
                        }
                    });
                }
                else
                {
                    throw new Exception($"Asset package {assetPackageID} has no download URL for current platform {TargetPlatform.GetName(Application.platform)}.");
                }
            }

            // Queues only the requested packages, in the list's order; IDs not found in the
            // dictionary are skipped.
            foreach (var assetPackageID in allAssetPackageIDs)
            {
                if (_dictAssetPackageInfo.ContainsKey(assetPackageID))
                {
                    AssetPackageInfo info = _dictAssetPackageInfo[assetPackageID];
                    AddTaskToDownloadManager(info.url, info.id, info.type, info.timestamp);
                    // Removing queued entries leaves exactly the unrequested packages for
                    // DownloadEpisodeOtherAssetsMultiThread.
                    _dictAssetPackageInfo.Remove(assetPackageID);
                }
            }

            // Created after tasks are queued but before they start, so no success event for this
            // batch can arrive while the old promise is still current.
            _cachePromise = new RSG.Promise<EpisodeMetadata>();

            _assetCount = _downloadManager.GetTaskCount();
            Debug.Log(">>> Start all download task:" + _assetCount.ToString());

            sw.Restart();

            if (_assetCount > 0)
            {
                _downloadManager.StartAllTask();
            }
            else
            {
                Debug.Log("DownloadEpisodeAllAssetsMultiThread -> There is no task to download.");
                //没有要开始的下载任务，表名这个episode中所有必要的资源包已经至少被下载过一次，以后缓存足够，可以直接返回了
                _cachePromise.Resolve(_episodeMetadata);
            }

            return _cachePromise;
        }

        // 多线程下载所有剩余资源(non-prepared)
        private IPromise<EpisodeMetadata> DownloadEpisodeOtherAssetsMultiThread(string episodePath, List<string> allAssetPackageIDs)
        {
            int threadCount = Environment.ProcessorCount;
            // Uses two fewer threads than the processor count, e.g. 8 cores give 6 threads; at
            // most two cores still gives 1.
            threadCount = Mathf.Max(1, threadCount-2);
            Singleton<PELRIMEXAssetPackageDownloadManager>.Instance.SetThreadCount(threadCount);

            //遍历获取本地episode对应的配置文件, 里面体现所里有的json包的地址URL
            var assetPackageJsonArray = ReadEpisodeAssetPackagesJsonArray(episodePath);
            _cacheCount = 0;
            _downloadManager.Reset();
            _cachePromise = new RSG.Promise<EpisodeMetadata>();

            // Nothing left from the "all" pass, or that pass was never run, so the promise
            // resolves at once.
            if (_dictAssetPackageInfo.Count<=0)
            {
                _cachePromise.Resolve(_episodeMetadata);
                return _cachePromise;
            }

            // The dictionary is not cleared afterwards, so calling this again queues the same
            // packages again.
            foreach (string assetid in _dictAssetPackageInfo.Keys)
            {
                AssetPackageInfo info = _dictAssetPackageInfo[assetid];
                AddTaskToDownloadManager(info.url, info.id, info.type, info.timestamp);
            }

            _assetCount = _downloadManager.GetTaskCount();
            Debug.Log(">>> Start other download task:" + _assetCount.ToString());

            sw.Restart();

            if (_assetCount > 0)
            {
                _downloadManager.StartAllTask();
            }
            else
            {
                Debug.Log("DownloadEpisodeOtherAssetsMultiThread -> There is no task to download.");
                //没有要开始的下载任务，表名这个episode中所有必要的资源包已经至少被下载过一次，以后缓存足够，可以直接返回了
                _cachePromise.Resolve(_episodeMetadata);
            }


            return _cachePromise;
        }

        // 强行取消所有资源的下载任务
        public void StopAllDownloadTasks()
        {
            if (_downloadManager != null)
            {
                // Cancels queued work through the shared manager but leaves `_cachePromise` as it
                // is, neither resolved nor rejected.
                _downloadManager.Reset();
            }
        }

        // 添加一个任务到下载管理器
        private void AddTaskToDownloadManager(string url, string assetPackageID, string assetPackageType, Timestamp timestamp)
		{
            // Only ID, type and timestamp go into the manifest; the URL is passed to the manager
            // separately.
            AssetPackageMetadata cacheManifest = new AssetPackageMetadata()
            {
                ID = assetPackageID,
                Type = assetPackageType,
                Timestamp = timestamp
            };

            _downloadManager.AddTask(url, cacheManifest);
        }

        // 读取本地episode配置文件
        private JToken ReadEpisodeConfigJson(string episodePath)
		{
			string episodeConfigPath = Path.Combine(episodePath, _episodeConfigFileName);
			string configText = File.ReadAllText(episodeConfigPath);
			// Every reader below re-reads and re-parses the config file; nothing is cached between
			// calls.
			return JToken.Parse(configText);
		}

        // 读取本地episode配置文件中对应的episode id名
        private string ReadEpisodeID(string episodePath)
		{
			var json = ReadEpisodeConfigJson(episodePath);
			return json.Value<string>("id");
		}

        // 读取本地episode配置文件中对应的版本名
		private string ReadEpisodeFormatVersion(string episodePath)
		{
			var json = ReadEpisodeConfigJson(episodePath);
			string formatVersion = json.Value<string>("formatVersion");
			// Accepts both the camel-case key and the hyphenated key, preferring the camel-case
			// one.
			if(string.IsNullOrEmpty(formatVersion))
				formatVersion = json.Value<string>("format-version");
			return formatVersion;
		}

        // 读取本地episode配置文件, 里面体现所里有的json包的地址URL
		private JArray ReadEpisodeAssetPackagesJsonArray(string episodePath)
		{
			var episodeJson = ReadEpisodeConfigJson(episodePath);
            //asset json字符数组的相对路径
			string assetPackagesPath = episodeJson.Value<string>("assetPackagesPath");
			// The package list path is relative to the episode folder, e.g. "packages.json" inside
			// the unpacked episode directory.
			string fullPath = Path.Combine(episodePath, assetPackagesPath);
			string assetPackagesJsonText = File.ReadAllText(fullPath);

            return JArray.Parse(assetPackagesJsonText);
		}

        // 读取其中json的地址URL
		private JToken ReadPlatformUrlJson(JToken json)
		{
			JObject platformsInfoJson = json.Value<JObject>("platformsInfo");
			// Prefers this platform's entry and falls back to "default"; when neither exists the
			// result is null, which both download loops turn into an exception.
			return platformsInfoJson.Value<JObject>(_platformName) ?? platformsInfoJson.Value<JObject>("default");
		}

        // 读取url的时间戳
		private Timestamp ReadTimestampFromPlatformUrlJson(JToken platformJson)
		{
			var timestampText = platformJson.Value<string>("timestamp");
			// The timestamp text must be in round-trip format; it is stored in each package
			// manifest.
			return Timestamp.FromRoundtripTimeString(timestampText);
		}

        // 生成包时间相关的本地文件路径
		private string GenerateTempUnzipDirectoryAbsolutePath()
		{
			// The time suffix gives a distinct folder per call unless two calls share the same
			// file-time tick.
			return Path.Combine(_rootPath, _tempUnzipDirectoryPrefix) + DateTime.UtcNow.ToFileTime();
		}

        // 生成本地存储下载的episode相对目录信息
		private string GetUnzippedEpisodeRelativePath(string episodeID)
		{
			return Path.Combine(_episodesDirectory, episodeID);
		}

        // 生成完整本地根路径下的指定episode存储目录信息
		private string GetUnzippedEpisodeAbsolutePath(string episodeID)
		{
			return Path.Combine(_rootPath, GetUnzippedEpisodeRelativePath(episodeID));
		}

        // 检查episode目录是否为缓存目录下的直接子目录
		private bool IsEpisodeDirectoryInCache(string episodeID)
		{
			// Both sides are normalized with GetFullPath, and trailing separators are trimmed so
			// they compare equal to GetDirectoryName output.
			string episodesRoot = Path.GetFullPath(Path.Combine(_rootPath, _episodesDirectory))
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			string episodePath = Path.GetFullPath(GetUnzippedEpisodeAbsolutePath(episodeID));
			// Example: root "/r/eps" and ID "ep1" give parent "/r/eps", so true; ID "../ep1"
			// resolves to "/r/ep1" with parent "/r", so false. The comparison is ordinal and
			// case-sensitive.
			return string.Equals(Path.GetDirectoryName(episodePath), episodesRoot, StringComparison.Ordinal);
		}

        // 生成本地episode目录的file url
		private string GetUnzippedEpisodeUrl(string episodeID)
		{
			// Built by plain concatenation, so the URL keeps the platform's own path separators.
			return "file://" + GetUnzippedEpisodeAbsolutePath(episodeID);
		}

        // 检查缓存的存储路径目录。先保证缓存目录能够存在
		private void CheckDirectory()
		{
			var episodePath = Path.Combine(_rootPath, _episodesDirectory);
			CreateDirectoryIfNecessary(episodePath);
		}

        // 工具类：保证目录存在
		private void CreateDirectoryIfNecessary(string path)
		{
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
		}

        // 下载事件相关：开始
		private void OnLoadingStarted(int nItems)
        {
            // Restarts the stopwatch used for the elapsed times logged by the success handler.
            sw.Restart();
            CurrentLoadingProgress = 0;
            LoadingStarted?.Invoke(this, new LoadingStartedEventArgs() { NItems = nItems });
        }

        // 下载事件相关：结束
        private void OnLoadingFinished(int nItems)
        {
            // Progress is forced to 1 here whatever the last per-item value was.
            CurrentLoadingProgress = 1;
            LoadingFinished?.Invoke(this, new LoadingFinishedEventArgs() { NItems = nItems });
        }

        // 下载事件相关：单任务完成
        private void OnItemLoaded(AssetPackageMetadata metadata, float progress)
        {
            // Progress is the fraction already computed by the caller, in the range 0 to 1.
            CurrentLoadingProgress = progress;
            string displayText = $"Loaded asset package {metadata.ID}, type {metadata.Type}";
            ItemLoaded?.Invoke(this, new ItemLoadedEventArgs() { DisplayText = displayText });
        }


        // 下载事件相关：单个下载任务完成，全部完成时resolve promise
        private void OnOneTaskSuccess(AssetPackageMetadata metadata)
        {
            // 忽略尚未创建或已结束的_cachePromise对应的回调
            if (_cachePromise == null || _cachePromise.CurState>0)
            {
                // Events while no promise exists or after it has settled belong to another batch
                // or arrive after a failure, and are dropped.
                Debug.Log("OnOneTaskSuccess -> not my request" + metadata.ID);
                return;
            }

            // Exceptions from progress listeners or promise callbacks are logged here so they do
            // not propagate into the download manager's event call.
            try
            {
                _cacheCount++;
                // Example: 3 successes out of 12 tasks give 0.25; the last one gives 1 and takes
                // the finishing branch.
                float per_f = (float)_cacheCount / (float)_assetCount;
                Debug.LogFormat("Loaded asset progress:{0}/{1}={2}, elpsedTime:{3} s", _cacheCount, _assetCount, per_f, sw.ElapsedMilliseconds / 1000f);
                OnItemLoaded(metadata, per_f);
                // Uses >= rather than ==, so an extra success counted in the same batch still
                // resolves once; later ones are ignored because the promise is no longer pending.
                if (_cacheCount >= _assetCount)
                {
                    Debug.Log("Loaded asset finish!");
                    sw.Stop();
                    Debug.LogFormat("Total download time:{0} s", sw.ElapsedMilliseconds / 1000f);

                    OnLoadingFinished(_assetCount);


                    _cachePromise.Resolve(_episodeMetadata);
                }
                else
                {
                    // Intermediate progress goes to the promise only, while the last step is
                    // reported through LoadingFinished.
                    _cachePromise.ReportProgress(per_f);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("OnOneTaskSuccess error:" + e.Message);
            }
        }

        // 下载事件相关：下载失败，reject promise
        private void OnOneTaskFailed(string url, string downloadPath, string errMsg)
        {
            // 忽略尚未创建或已结束的_cachePromise对应的回调
            if (_cachePromise == null || _cachePromise.CurState>0)
            {
                Debug.Log("OnOneTaskFailed -> not my request" + url);
                return;
            }

            // One failure cancels the whole batch; the remaining tasks are cleared before the
            // promise is rejected.
            _downloadManager.Reset();

            string _errMsg = string.Format("资源文件下载失败，请检查网络连接是否顺畅~");
            // The rejection carries a fixed user-facing network message instead of the url, path
            // or error text passed in.
            _cachePromise.Reject(new Exception(_errMsg));
        }
    }
}
