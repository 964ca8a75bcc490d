/*
 * Supplies episodes from the gamebook portal. It logs in, lists episodes from every project, and
 * loads one episode by getting its zip, caching it, and registering its asset packages and assets.
 * EpisodeMetaData is filled only by ListAllAvailableEpisodesAsync, so LoadEpisodeAsync needs a
 * listing first. The session from LoginAsync is stored and reused by every later request.
 * SetStrategy decides whether loading first tries the newest existing export or always starts a
 * new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Authentication;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using RSG;

// ReSharper disable once CheckNamespace
namespace ZALVITIX.Core.Episodes
{
  public class GamebookPortalEpisodeSource : IEpisodeSource
  {
    public IEpisodeJsonDeserializer JsonDeserializer
    {
      get { return _episodeReader.EpisodeJsonDeserializer; }
      set { _episodeReader.EpisodeJsonDeserializer = value; }
    }
    
    /// <summary>
    /// Null until a listing succeeds; each successful listing replaces it.
    /// </summary>
    public IEnumerable<EpisodeMetadata> EpisodeMetaData { get; private set; }
    public bool TryToFetchLatest { get; private set; }

    private const string _graphQlUriPath = "/graphql";
    private const string _tempZipDownloadPathPrefix = "TempGamebookPortalEpisodeZip_";

    private readonly IEpisodeCacheWriter _cacheWriter;
    private readonly EpisodeFileReader _episodeReader;
    private readonly LoginController _loginController;
    private readonly AssetManager _assetManager;
    private readonly AssetPackageRepository _assetPackageRepository;
    private readonly JsonDeserializerGroup<IEnumerable<EpisodeMetadata>> _episodeMetadataDeserializerGroup;
    private GamebookPortalEpisodeExporter _exporter;

    private GamebookPortalSession _session;
    private Coroutine _timeoutCoroutine;
    private float _timeout;

    private IEpisode _loadedEpisode;

    public GamebookPortalEpisodeSource(IEpisodeCacheWriter cacheWriter, EpisodeFileReader episodeReader, LoginController loginController, AssetManager assetManager, AssetPackageRepository assetPackageRepository, JsonDeserializerGroup<IEnumerable<EpisodeMetadata>> episodeMetadataDeserializerGroup, float timeout)
    {
      _cacheWriter = cacheWriter;
      _episodeReader = episodeReader;
      _loginController = loginController;
      _assetManager = assetManager;
      _assetPackageRepository = assetPackageRepository;
      _episodeMetadataDeserializerGroup = episodeMetadataDeserializerGroup;
      _timeout = timeout;
      _exporter = new GamebookPortalEpisodeExporter();
    }

    public IPromise<IEnumerable<EpisodeMetadata>> ListAllAvailableEpisodesAsync()
    {
      var promise = new Promise<IEnumerable<EpisodeMetadata>>();
      // The timeout coroutine reports through this, rejecting the listing promise with the message
      // "Timeout".
      Action<string> onFail = error => promise.Reject(new Exception(error));
      Action requestEpisodesTask = () =>
      {
        // The request coroutine and its timeout start together, and only after login succeeds. The
        // request coroutine cancels the timeout when it finishes.
        UnityRuntime.StartCoroutine(ListAllAvailableEpisodesAsync(promise));
        StartTimeout(onFail);
      };

      // The chain ends by returning the listing promise, so callers wait for the list itself and
      // not only for the login.
      return LoginAsync()
            .Then(() => requestEpisodesTask())
            .Then(() => promise);
    }

    public IPromise<IEpisode> LoadEpisodeAsync(string episodeID)
    {
      // Looks up the ID in the last listing; an unknown ID rejects with ArgumentException.
      EpisodeMetadata episodeMetadata = EpisodeMetaData.FirstOrDefault(meta => meta.ID == episodeID);
      if (episodeMetadata == null)
      {
        return Promise<IEpisode>.Rejected(new ArgumentException("Could not find EpisodeMetadata instance with id: " + episodeID));
      }

      // Each step starts after the previous one resolves: get a zip path, cache the episode and
      // its assets, point the reader at the cached URL, register the packages the repository
      // lacks, register the asset representations, then read the episode. Any rejection skips the
      // remaining steps.
      return ( TryToFetchLatest ? DownloadLatestEpisodeZipAsync(episodeMetadata) : ExportEpisodeZipAsync(episodeMetadata) )
        .Then(episodeZipPath => _cacheWriter.CacheEpisodeAndAssetsAsync(episodeZipPath))
        .Then(metadata => _episodeReader.InitWithUrl(metadata.URL))
        .Then(() => RegisterAssetPackages(_episodeReader, _assetPackageRepository))
        .Then(() => RegisterUnzippedAssetData(_episodeReader, _assetManager))
        .Then(() => LoadUnzippedEpisode(_episodeReader));
    }

    public bool IsSessionNull()
    {
      return _session == null;
    }

    public void SetStrategy(bool tryToFetchLatest)
    {
      TryToFetchLatest = tryToFetchLatest;
    }

    private IPromise<string> ExportEpisodeZipAsync(EpisodeMetadata episode)
    {
      var downloadPath = GenerateTempZipDownloadPath();
      // Uses the episode's URL directly as the export URL. The zip path resolves only after the
      // export's download finishes.
      return LoginAsync()
       .Then(() => _exporter.ExportEpisodeZipAsync(episode.URL, _session, _timeout, downloadPath))
       .Then(() => Promise<string>.Resolved(downloadPath));
    }

    private IPromise<string> DownloadLatestEpisodeZipAsync(EpisodeMetadata episode)
    {
      var downloadPath = GenerateTempZipDownloadPath();
      // Set by the Catch handler so the next step can choose between the fetched file and a fresh
      // export.
      var caught = false;
      return LoginAsync()
       .Then(() => _exporter.FetchLastEpisodeExportZipAsync(episode.ID, _session, _timeout, downloadPath))
       .Catch(error => 
        {
          // Any failure to fetch the last export, including the case where no export is finished,
          // is logged and swallowed here, so the chain continues as a success. The next step then
          // re-exports into a new temporary path, so in that case the resolved path differs from
          // downloadPath.
          caught = error != null;
          Debug.Log($"Could not fetch the latest export of {episode.Name} with id {episode.ID}! Will try to reexport. Original error: {error}");
        })
       .Then(() => caught ? ExportEpisodeZipAsync(episode) : Promise<string>.Resolved(downloadPath))
       .Then(path => Promise<string>.Resolved(path));
    }

    private IEnumerator ListAllAvailableEpisodesAsync(Promise<IEnumerable<EpisodeMetadata>> promise)
    {
      // Without a session the promise rejects and the coroutine exits before sending any request.
      if (_session == null)
      {
        promise.Reject(new Exception("Null session in RequestAllAvailableEpisodesAsync()"));
        yield break;
      }

      var url = _session.Url + _graphQlUriPath;
      var query = @"{
               ""query"": ""query fetchAllProjects { projects { _id, type, name, exportTargets { _id, name, type, body, exportUrl } } }""
            }";
      var postData = Encoding.UTF8.GetBytes(query);
      var www = new WWW(url, postData, GamebookPortalHelper.GetRequestHeaders(_session.Cookie));
      // Yielding a WWW suspends the coroutine until the request completes.
      yield return www;

      // A transport error takes precedence over an error reported in the response body.
      var error = GetGamebookPortalError(www);
      if (string.IsNullOrEmpty(error))
      {
        EpisodeMetaData = ReadListEpisodesResponse(www.text);
        promise.Resolve(EpisodeMetaData);
      }
      else
      {
        promise.Reject(new Exception("Error requesting episode list: " + error));
      }

      // Runs after either outcome, so the timeout cannot fire for a request that has finished.
      CancelTimeout();
    }

    private IPromise<IEpisode> LoadUnzippedEpisode(EpisodeFileReader reader)
    {
      // Keeps the loaded episode in _loadedEpisode as well as resolving with it.
      _loadedEpisode = reader.ReadEpisode();
      return Promise<IEpisode>.Resolved(_loadedEpisode);
    }

    private void RegisterAssetPackages(EpisodeFileReader reader, AssetPackageRepository assetPackageRepository)
    {
      foreach (var assetPackage in reader.ReadAssetPackages())
      {
        // Packages already known by ID are skipped, so several episodes that share a package
        // register it only once.
        if (!assetPackageRepository.HasAssetPackage(assetPackage.ID))
        {
          assetPackageRepository.RegisterAssetPackage(assetPackage);
        }
      }
    }

    private void RegisterUnzippedAssetData(EpisodeFileReader reader, AssetManager assetManager)
    {
      var assets = reader.ReadAssets();
      foreach (var assetRepresentation in assets)
      {
        assetManager.RegisterAssetRepresentation(assetRepresentation);
      }
    }

    private IEnumerator WaitForTimeoutAsync(Action<string> onTimeout)
    {
      yield return new WaitForSeconds(_timeout);
      if (onTimeout != null)
      {
        onTimeout("Timeout");
      }
    }

    private void StartTimeout(Action<string> onTimeout)
    {
      // Any running timeout is stopped first, so this source has at most one active timeout.
      CancelTimeout();
      _timeoutCoroutine = UnityRuntime.StartCoroutine(WaitForTimeoutAsync(onTimeout));
    }

    private void CancelTimeout()
    {
      if (_timeoutCoroutine != null)
      {
        UnityRuntime.StopCoroutine(_timeoutCoroutine);
        _timeoutCoroutine = null;
      }
    }

    private int GetExportTargetCount(JToken projects)
    {
      // Sums the exportTargets counts over all projects; for example, projects with 2 and 3
      // targets give 5.
      return projects.Aggregate(0, (total, next) => total += next.Value<JArray>("exportTargets").Count); 
    }

    private IEnumerable<EpisodeMetadata> ReadListEpisodesResponse(string response)
    {
      var jToken = JToken.Parse(response);
      var data = jToken.Value<JObject>("data");
      var projects = data.Value<JArray>("projects");

      var cachedListCount = projects.Count;
      // The capacity is only a starting size; a project may add zero or several entries.
      var metaDataList = new List<EpisodeMetadata>(cachedListCount);
      foreach (JToken project in projects)
      {
        // Each project is passed whole to the deserializer group, and a null result means that
        // project adds no episodes.
        var episodeMetadataList = _episodeMetadataDeserializerGroup.FromJson(project);
        if(episodeMetadataList != null){
          metaDataList.AddRange(episodeMetadataList);
        }
      }
      return metaDataList;
    }

    private void Login(Action<GamebookPortalSession, string> onFinish)
    {
      // The callback receives either a session or an error string.
      _loginController.StartLogin(onFinish, null);
    }

    private IPromise LoginAsync()
    {
      // A stored session skips the login controller and resolves at once.
      if (_session != null)
      {
        return Promise.Resolved();
      }

      var promise = new Promise();
      Login((session, error) =>
      {
        // Success needs both an empty error and a non-null session; otherwise the error text goes
        // into the rejection.
        if (string.IsNullOrEmpty(error) && session != null)
        {
          _session = session;
          promise.Resolve();
        }
        else
        {
          promise.Reject(new Exception($"Login error: {error}"));
        }
      });
      return promise;
    }

    private string GetGamebookPortalError(WWW www)
    {
      if (!string.IsNullOrEmpty(www.error))
      {
        return www.error;
      }

      return GamebookPortalHelper.ReadErrorFromResponse(www.text);
    }

    private string GenerateTempZipDownloadPath()
    {
      // Appends the current UTC time as a Windows file time, a count of 100-nanosecond ticks, to
      // the prefix under the persistent data path. The result is a file name without an extension
      // that differs for calls in different ticks.
      return Path.Combine(Application.persistentDataPath, _tempZipDownloadPathPrefix) + DateTime.UtcNow.ToFileTime();
    }
  }
}
