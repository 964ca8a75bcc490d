/*
 * Turns an episode zip, given as a file path or as bytes, into a cached episode folder and then
 * downloads the asset packages that episode lists. The zip is extracted to a temporary folder, its
 * config is read for format version and ID, and the folder is moved under the episodes directory
 * named after that ID. The new EpisodeMetadata goes into the optional registry before downloads
 * start, and download progress is reported through the IProgressItemLoader events so a
 * LoadingProgressManager can weigh it against other loaders.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Utils;
using ZALVITIX.Core.Json.Linq;
using RSG;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Action = System.Action;
using File = System.IO.File;
using Path = System.IO.Path;
using Promise = RSG.Promise;
using IPromise = RSG.IPromise;

namespace ZALVITIX.Core.Data
{
	/// <summary>
	/// Stores and manages an episode package version file and its extracted content, which is flexible to update independently from original files.
	/// This cached content should never be changed and can be deleted independently from the original at any time.
	/// </summary>
	public class EpisodeCacheWriter : IEpisodeCacheWriter, IProgressItemLoader
	{
		/// <summary>
		/// Values supplied at construction; RootPath is the base for both the temporary unzip
		/// folders and EpisodesDirectory, and PlatformName is the key looked up in each asset
		/// package's platformsInfo.
		/// </summary>
		[Serializable]
		public class Settings
		{
			public string RootPath;
			public string EpisodesDirectory;
			public string EpisodeConfigFileName;
			public string PlatformName;
		}

		/// <summary>
		/// False means a LoadingProgressManager counts this loader only from its LoadingStarted
		/// until the reset that follows LoadingFinished.
		/// </summary>
		public bool IsAlwaysRequired
		{
			get { return false; }
		}

		/// <summary>
		/// Relative weight in LoadingProgressManager's average: with this loader at 0.5 and one
		/// other loader of weight 1 at 1.0, overall progress is (0.5*3 + 1.0*1) / 4 = 0.625.
		/// </summary>
		public float LoadingWeight
		{
			get { return 3; }
		}

		public event Action<IProgressItemLoader, LoadingStartedEventArgs> LoadingStarted;
		public event Action<IProgressItemLoader, ItemLoadingEventArgs> ItemLoading;
		public event Action<IProgressItemLoader, ItemLoadedEventArgs> ItemLoaded;
		public event Action<IProgressItemLoader, LoadingFinishedEventArgs> LoadingFinished;

		public float CurrentLoadingProgress { get; private set; }

		private const string _tempUnzipDirectoryPrefix = "TempUnzip_";
		private readonly string _rootPath;
		private readonly string _episodesDirectory;
		private readonly string _episodeConfigFileName;
		private readonly string _platformName;

		private readonly IAssetPackageCacheReader _assetPackageCacheReader;
		private readonly IAssetPackageCacheWriter _assetPackageCacheWriter;

		private readonly IBaseContainer<EpisodeMetadata> _episodeRegistry;
		private readonly IJsonDeserializer<IUrlResolver> _urlResolverDeserializer;

		public EpisodeCacheWriter(Settings settings, IAssetPackageCacheReader assetPackageCacheReader, IAssetPackageCacheWriter assetPackageCacheWriter, IJsonDeserializer<IUrlResolver> urlResolverDeserializer, IBaseContainer<EpisodeMetadata> episodeRegistry = null)
		{
			_rootPath = settings.RootPath;
			_episodesDirectory = settings.EpisodesDirectory;
			_episodeConfigFileName = settings.EpisodeConfigFileName;
			_platformName = settings.PlatformName;
			_assetPackageCacheReader = assetPackageCacheReader;
			_assetPackageCacheWriter = assetPackageCacheWriter;
			_urlResolverDeserializer = urlResolverDeserializer;
			_episodeRegistry = episodeRegistry;
			CheckDirectory();
		}

		public IPromise<EpisodeMetadata> CacheEpisodeAndAssetsAsync(string episodeZipPath)
		{
			string unzipPath = GenerateTempUnzipDirectoryAbsolutePath();
			// The source zip is deleted right after extraction, so it is gone even if the
			// extracted config later fails the version or ID checks.
			ZipUtils.Unzip(episodeZipPath, unzipPath);
			// Delete the zip file after unzip into a temp folder and read the episode ID from there to see if it's saved into wrong directory
			File.Delete(episodeZipPath);

			return CacheUnzippedEpisodeAndAssetsAsync(unzipPath);
		}

		public IPromise<EpisodeMetadata> CacheEpisodeAndAssetsAsync(byte[] episodeZipBuffer)
		{
			string unzipPath = GenerateTempUnzipDirectoryAbsolutePath();
			ZipUtils.Unzip(episodeZipBuffer, unzipPath);

			return CacheUnzippedEpisodeAndAssetsAsync(unzipPath);
		}

		private IPromise<EpisodeMetadata> CacheUnzippedEpisodeAndAssetsAsync(string tempUnzipPath)
		{
			// Each Read helper parses the config file again, so the version check, the ID read and
			// the asset list read each reread it from disk.
			string formatVersion = ReadEpisodeFormatVersion(tempUnzipPath);
			// Check format version
			if (!EpisodeVersions.IsVersionCompatible(formatVersion))
				return Promise<EpisodeMetadata>.Rejected(new InvalidEpisodeFormatVersionException(formatVersion));

			string episodeID = ReadEpisodeID(tempUnzipPath);
			if (string.IsNullOrEmpty(episodeID))
				return Promise<EpisodeMetadata>.Rejected(new Exception("Failed to read episode ID from zip file."));

			// Move temp unzip directory to cache directory
			string unzipPath = GetUnzippedEpisodeAbsolutePath(episodeID);
			// An ID such as one containing ".." could resolve outside the episodes folder; such
			// IDs are rejected before anything is deleted or moved.
			if (!IsInsideEpisodesDirectory(unzipPath))
				return Promise<EpisodeMetadata>.Rejected(new Exception(string.Format("Invalid episode ID {0} in zip file.", episodeID)));
			// An older copy of the same episode is removed whole before the move, so files from a
			// previous version never mix with the new ones.
			if (Directory.Exists(unzipPath))
				Directory.Delete(unzipPath, true);
			Directory.Move(tempUnzipPath, unzipPath);
			UnityEngine.Debug.Log($"Saving episode {episodeID} to cache directory {unzipPath}");

			// Name is left empty and Timestamp is the time of caching rather than a value from the
			// zip; CompositeEpisodeCacheReader compares this Timestamp to pick the newest copy of
			// an ID.
			var metadata = new EpisodeMetadata(episodeID, string.Empty, Timestamp.UtcNow, formatVersion,
				GetUnzippedEpisodeRelativePath(episodeID), GetUnzippedEpisodeUrl(episodeID));

			// Add to episode container
			if (_episodeRegistry != null)
				_episodeRegistry.Add(metadata);

			// Download assets
			return DownloadEpisodeAssetsAsync(unzipPath).Then(() => Promise<EpisodeMetadata>.Resolved(metadata));
		}

		/// <summary>
		/// Works from the registry passed at construction; folders for IDs not in the registry are
		/// not touched.
		/// </summary>
		public void ClearCache()
		{
			// Remove all episodes cached directory.
			foreach (var ep in _episodeRegistry)
			{
				string unzipPath = GetUnzippedEpisodeAbsolutePath(ep.ID);
				if (Directory.Exists(unzipPath))
					Directory.Delete(unzipPath, true);
			}
			
			// Clear the container
			_episodeRegistry.Clear();
		}

		private IPromise DownloadEpisodeAssetsAsync(string episodePath)
		{
			// Get info from episode json
			JArray assetPackagesJson = ReadEpisodeAssetPackagesJsonArray(episodePath);
			// An empty asset list still raises LoadingStarted and, once the empty sequences
			// resolve, LoadingFinished with zero items.
			int assetCount = assetPackagesJson.Count();

			int currentAsset = 0;
			OnLoadingStarted(assetCount);

			var downloadTasks = new List<Func<IPromise>>(assetCount);
			var retryDownloadTasks = new List<Func<IPromise>>(assetCount);
			foreach (JToken assetJson in assetPackagesJson)
			{
				string assetPackageID = assetJson.Value<string>("id");
				// Each package gets an equal slice of the whole range: currentAsset is read before
				// the increment, so with 4 packages the second one spans 0.25 to 0.5.
				float currentProgress = (float)currentAsset++ / assetCount;
				float nextProgress = (float)currentAsset / assetCount;

				string type = assetJson.Value<string>("type");
				var platformUrlJson = ReadPlatformUrlJson(assetJson);
				if (platformUrlJson != null)
					AddDownloadTaskForAssetPackage(downloadTasks, retryDownloadTasks, assetPackageID, currentProgress, nextProgress, type, platformUrlJson);
				else
				{
					// Thrown synchronously rather than returned as a rejected promise, and after
					// the episode folder has already been moved and registered, so callers of
					// CacheEpisodeAndAssetsAsync see an exception.
					throw new Exception(string.Format("Asset package {0} has no download URL for current platform {1}.", assetPackageID, TargetPlatform.GetName(UnityEngine.Application.platform)));
				}
			}

			// Run all tasks sequentially
			var wholeTask = Promise.Sequence(downloadTasks)
				// Retry any failed downloads
				.ThenSequence(() => retryDownloadTasks)
				.Then(() => OnLoadingFinished(assetCount));
			// The retry list is filled by the Catch handlers while the first sequence runs, and
			// ThenSequence only calls its lambda once that sequence ends, so it sees every failed
			// package; a retry that fails again is not caught and rejects the returned promise,
			// skipping LoadingFinished.
			return wholeTask;
		}

		private void AddDownloadTaskForAssetPackage(List<Func<IPromise>> downloadTasks, List<Func<IPromise>> retryDownloadTasks, string assetPackageID, float currentProgress, float nextProgress,
			string type, JToken platformUrlJson)
		{
			Timestamp timestamp = ReadTimestampFromPlatformUrlJson(platformUrlJson);
			IUrlResolver urlResolver = _urlResolverDeserializer.FromJson(platformUrlJson);

			// Added as a factory so nothing starts until Promise.Sequence calls it, which runs the
			// downloads one after another instead of all at once.
			downloadTasks.Add(() =>
				DownloadTask(assetPackageID, type, timestamp, urlResolver, currentProgress, nextProgress)
					.Catch(e => {
						// Retry if failed
						UnityEngine.Debug.LogWarning("Retry to download asset that failed with " + e.Message);
						retryDownloadTasks.Add(() => DownloadTask(assetPackageID, type, timestamp, urlResolver, currentProgress, nextProgress));
					})
			);
		}

		private IPromise DownloadTask(string assetPackageID, string type, Timestamp timestamp, IUrlResolver urlResolver, float startProgress, float endProgress)
		{
			var metadata = new AssetPackageMetadata { ID = assetPackageID, Type = type, Timestamp = timestamp };
			var downloader = new CachedAssetPackageDownloader(metadata, urlResolver, _assetPackageCacheReader, _assetPackageCacheWriter);
			// Item progress is mapped into this package's slice: with the slice 0.25 to 0.5 and
			// the package half done, overall progress is 0.375.
			return downloader.DownloadAssetPackageAsync()
				.Progress(itemProgress => OnItemLoading(metadata, itemProgress, UnityEngine.Mathf.Lerp(startProgress, endProgress, itemProgress)))
				.Then(metadata2 => OnItemLoaded(metadata2, endProgress));
		}

		private JToken ReadEpisodeConfigJson(string episodePath)
		{
			var path = Path.Combine(episodePath, _episodeConfigFileName);
			string episodeJson = File.ReadAllText(path);
			return JToken.Parse(episodeJson);
		}

		private string ReadEpisodeID(string episodePath)
		{
			var behaviorJson = ReadEpisodeConfigJson(episodePath);
			return behaviorJson.Value<string>("id");
		}

		private string ReadEpisodeFormatVersion(string episodePath)
		{
			var behaviorJson = ReadEpisodeConfigJson(episodePath);
			string formatVersion = behaviorJson.Value<string>("formatVersion");
			// Both key spellings are accepted, the camel-case one first.
			if (string.IsNullOrEmpty(formatVersion))
				formatVersion = behaviorJson.Value<string>("format-version");
			return formatVersion;
		}

		/// <summary>
		/// Read assetPackages.json that is listed in episode's config file
		/// </summary>
		private JArray ReadEpisodeAssetPackagesJsonArray(string episodePath)
		{
			var episodeJson = ReadEpisodeConfigJson(episodePath);
			string removeDirPath = episodeJson.Value<string>("assetPackagesPath");

			var assetPackagesJsonPath = Path.Combine(episodePath, removeDirPath);
			string assetPackagesJson = File.ReadAllText(assetPackagesJsonPath);
			return JArray.Parse(assetPackagesJson);
		}

		private JToken ReadPlatformUrlJson(JToken json)
		{
			// Use the URL for this platform. Fall back to the default platform if there is no URL for this platform.
			var platformsJson = json.Value<JObject>("platformsInfo");
			// Returns null only when neither this platform's key nor default exists, which
			// DownloadEpisodeAssetsAsync turns into an exception.
			return platformsJson.Value<JObject>(_platformName) ?? platformsJson.Value<JObject>("default");
		}

		private Timestamp ReadTimestampFromPlatformUrlJson(JToken platformJson)
		{
			string timestampString = platformJson.Value<string>("timestamp");
			return Timestamp.FromRoundtripTimeString(timestampString);
		}

		private string GenerateTempUnzipDirectoryAbsolutePath()
		{
			// The prefix is joined to RootPath and the file time is appended to that name, giving
			// a single folder named TempUnzip_ followed by digits.
			return Path.Combine(_rootPath, _tempUnzipDirectoryPrefix) + DateTime.UtcNow.ToFileTime().ToString();
		}

		private string GetUnzippedEpisodeRelativePath(string episodeID)
		{
			return Path.Combine(_episodesDirectory, episodeID);
		}

		private string GetUnzippedEpisodeAbsolutePath(string episodeID)
		{
			return Path.Combine(_rootPath, GetUnzippedEpisodeRelativePath(episodeID));
		}

		private bool IsInsideEpisodesDirectory(string path)
		{
			// Path.GetFullPath resolves segments like .. before the compare, and the base always
			// ends in exactly one separator, so a sibling folder whose name merely starts with the
			// episodes folder name does not match, and an ID of . that resolves to the episodes
			// folder itself is rejected.
			string baseDirectory = Path.GetFullPath(Path.Combine(_rootPath, _episodesDirectory))
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(baseDirectory, StringComparison.Ordinal);
		}

		/// <summary>
		/// Include "file://" because it is expected as such by file downloaders.
		/// </summary>
		private string GetUnzippedEpisodeUrl(string episodeID)
		{
			return "file://" + GetUnzippedEpisodeAbsolutePath(episodeID);
		}

		private void CheckDirectory()
		{
			string episodesDirectory = Path.Combine(_rootPath, _episodesDirectory);
			CreateDirectoryIfNecessary(episodesDirectory);
		}

		private void CreateDirectoryIfNecessary(string path)
		{
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
		}

		/// <summary>
		/// Start and finish pin progress to exactly 0 and 1 and carry no DisplayText; only the item
		/// events set one.
		/// </summary>
		private void OnLoadingStarted(int nItems)
		{
			CurrentLoadingProgress = 0;
			if (LoadingStarted != null)
				LoadingStarted(this, new LoadingStartedEventArgs { NItems = nItems });
		}

		private void OnLoadingFinished(int nItems)
		{
			CurrentLoadingProgress = 1;
			if (LoadingFinished != null)
				LoadingFinished(this, new LoadingFinishedEventArgs { NItems = nItems });
		}

		private void OnItemLoading(AssetPackageMetadata metadata, float itemProgress, float totalProgress)
		{
			CurrentLoadingProgress = totalProgress;
			string displayText = $"Loading asset package {metadata.ID}, type {metadata.Type}";
			if (ItemLoading != null)
				ItemLoading(this, new ItemLoadingEventArgs { DisplayText = displayText, ItemProgress = itemProgress });
		}

		private void OnItemLoaded(AssetPackageMetadata metadata, float progress)
		{
			CurrentLoadingProgress = progress;
			string displayText = $"Loaded asset package {metadata.ID}, type {metadata.Type}";
			if (ItemLoaded != null)
				ItemLoaded(this, new ItemLoadedEventArgs { DisplayText = displayText });
		}
	}
}
