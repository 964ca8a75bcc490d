/*
 * Drives episode exports on a GraphQL endpoint through Unity WWW requests wrapped in promises.
 * FetchLastEpisodeExportZipAsync looks up the newest finished export. ExportEpisodeZipAsync starts
 * a new export and polls until its status is DONE or WARNING. Both then ask for the file's
 * download URL and pass it to FileDownloader. Each public entry stores its session in _session,
 * which every request helper reads, so the helpers may only run after an entry call.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using ZALVITIX.Core.Authentication;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Utils;
using RSG;

namespace ZALVITIX.Core.Episodes
{
  public class GamebookPortalEpisodeExporter
  {
    private const string _graphQlUriPath = "/graphql";
    private const string _exportDoneStatus = "DONE";
    private const string _exportWarningStatus = "WARNING";
    /// <summary>
    /// Seconds between status polls; the same delay comes before the first poll.
    /// </summary>
    private const float _pollInterval = 15f;

    private GamebookPortalSession _session;

    public IPromise FetchLastEpisodeExportZipAsync(string episodeID, GamebookPortalSession session, float timeout, string downloadPath)
    {
      // Replaces any session from an earlier call. Later steps of this chain read the field, not
      // the argument.
      _session = session;
      // Each Then runs only after the previous step resolves. A rejection at any step skips the
      // rest and surfaces on the returned promise.
      return FetchLatestExport(episodeID)
                .Then(fileID => RequestEpisodeDownloadUrlAsync(fileID))
                .Then(episodeUrl => DownloadExportedEpisodeZipAsync(episodeUrl, downloadPath));
    }

    /// <summary>
    /// Resolves with the file ID of the newest export whose status is DONE or WARNING, and rejects
    /// when none qualifies.
    /// </summary>
    private IPromise<string> FetchLatestExport(string episodeID)
    {
      var promise = new Promise<string>();
      // The episode ID is placed into the JSON body as a GraphQL variable. The response lists
      // every export of the episode with its status, creation time and file ID.
      var query = @"{
               ""query"":""query fetchExportsByProject($episodeId: String!) { exports(episodeId: $episodeId) { _id, projectId, type, status, created, fileId, episodeId } }"",
               ""variables"":{""episodeId"": """ + episodeID + @""" }}";
      var postData = Encoding.UTF8.GetBytes(query);
      var www = new WWW(_session.Url + _graphQlUriPath, postData, GamebookPortalHelper.GetRequestHeaders(_session.Cookie));

      WWWRunner.RunWWW(www, () =>
      {
        // Parsing errors inside the handler would otherwise escape the callback; catching them
        // turns a malformed response into a rejection.
        try { OnFinishRequestFetchAllExports(www, promise); }
        catch (Exception ex) { promise.Reject(ex); }
      });
      return promise;
    }

    private void OnFinishRequestFetchAllExports(WWW www, Promise<string> promise)
    {
      // Each export's status is checked in the loop below, so an unfinished first export does not
      // hide an older export that is done.
      if (string.IsNullOrEmpty(www.error))
      {
        var exports = JToken.Parse(www.text).Value<JObject>("data").Value<JArray>("exports");
        var lastFileID = string.Empty;

        // Starts at the earliest possible date, so the first qualifying export always replaces it.
        // A later export must be strictly newer, so among equal times the first one listed is
        // kept.
        var lastExport = DateTime.MinValue;
        foreach (var item in exports)
        {
          var status = item.Value<string>("status");
          if (status == _exportDoneStatus || status == _exportWarningStatus)
          {
            var current = ReadTimestampFromJson(item.Value<string>("created"));
            if (current > lastExport)
            {
              lastFileID = item.Value<string>("fileId");
              lastExport = current;
            }
          }
        }

        Debug.Log($"Found previous export from {lastExport} with file id {lastFileID} to fetch!");
        // When no export qualifies, the ID stays empty and the promise is rejected; the episode
        // source uses that rejection to fall back to a fresh export.
        if (string.IsNullOrEmpty(lastFileID))
        {
          promise.Reject(new Exception($"No finished export found with {www.url}"));
          return;
        }
        promise.Resolve(lastFileID);
      }
      else
      {
        promise.Reject(new Exception($"Error fetching last export with {www.url} {www.error}"));
      }
    }

    private static DateTime ReadTimestampFromJson(string timestampStr)
    {
      // Parses creation times in a fixed English day-and-month format with a GMT offset and a
      // literal "(UTC)" suffix. Any other shape throws, and FetchLatestExport's catch turns that
      // into a rejection.
      return (DateTime.ParseExact(timestampStr, "ddd MMM dd yyyy HH:mm:ss 'GMT'K '(UTC)'", CultureInfo.InvariantCulture, DateTimeStyles.None));
    }

    public IPromise ExportEpisodeZipAsync(string projectID, string episodeID, GamebookPortalSession session, float timeout, string downloadPath)
    {
      // Builds the export URL from the session URL, project and episode, then runs the same
      // pipeline as the URL overload.
      return ExportEpisodeZipAsync(GetExportEpisodeUrl(session.Url, projectID, episodeID), session, timeout, downloadPath);
    }

    public IPromise ExportEpisodeZipAsync(string exportUrl, GamebookPortalSession session, float timeout, string downloadPath)
    {
      _session = session;
      // Four steps in order: start the export and read its ID, poll until the export has a file,
      // get the file's download URL, then download it to downloadPath.
      return RequestEpisodeExportIdAsync(exportUrl)
               .Then(exportID => WaitAndRequestExportedFileIdAsync(exportID, timeout))
               .Then(fileID => RequestEpisodeDownloadUrlAsync(fileID))
               .Then(episodeUrl => DownloadExportedEpisodeZipAsync(episodeUrl, downloadPath));
    }

    private IPromise<string> RequestEpisodeExportIdAsync(string exportUrl)
    {
      var promise = new Promise<string>();
      // A missing session rejects at once instead of sending a request without a cookie.
      if (_session == null)
      {
        promise.Reject(new Exception("Null session in RequestEpisodeExportIdAsync"));
        return promise;
      }

      // A null body makes this a plain GET to the export URL; the exportId field of the response
      // names the export to poll.
      var www = new WWW(exportUrl, null, GamebookPortalHelper.GetRequestHeaders(_session.Cookie));

      WWWRunner.RunWWW(www, () => OnFinishRequestEpisodeExportId(www, exportUrl, promise));
      return promise;
    }

    private void OnFinishRequestEpisodeExportId(WWW www, string exportUrl, Promise<string> promise)
    {
      if (string.IsNullOrEmpty(www.error))
      {
        var exportID = ReadExportIdFromResponse(www.text);
        promise.Resolve(exportID);
      }
      else
      {
        promise.Reject(new Exception("Error downloading episode export from " + exportUrl + ": " + www.error));
      }
    }

    private IPromise<string> WaitAndRequestExportedFileIdAsync(string exportID, float timeout)
    {
      var startTimeUTC = DateTime.UtcNow;
      // The deadline is fixed once here, and every poll compares the current UTC time against it.
      // Example: a timeout of 60 with a 15-second interval gives status requests near 15, 30 and
      // 45 seconds, and the check near 60 seconds rejects.
      var timeoutTime = startTimeUTC.AddSeconds(timeout);

      var promise = new Promise<string>();
      WaitAsync(_pollInterval).Done(() => RequestExportedFileIdAsync(exportID, promise, timeoutTime));
      return promise;
    }

    private void RequestExportedFileIdAsync(string exportID, Promise<string> promise, DateTime timeoutTime)
    {
      // The deadline is checked before each request, so a request already in flight when the
      // deadline passes still has its response handled.
      if (DateTime.UtcNow >= timeoutTime)
      {
        promise.Reject(new Exception($"{this.GetType()}.{"RequestExportedFileIdAsync"}() timed out"));
        return;
      }

      var query = @"{""query"":""query fetchExport($exportId: String!) { exports(exportId: $exportId) { status, fileId } }"",""variables"":{""exportId"":""" + exportID + @"""}}";
      var postData = Encoding.UTF8.GetBytes(query);
      var url = _session.Url + _graphQlUriPath;
      var www = new WWW(url, postData, GamebookPortalHelper.GetRequestHeaders(_session.Cookie));

      WWWRunner.RunWWW(www, () => OnFinishRequestExportedFileId(www, exportID, promise, timeoutTime));
    }

    private void OnFinishRequestExportedFileId(WWW www, string exportID, Promise<string> promise, DateTime timeoutTime)
    {
      if (!string.IsNullOrEmpty(www.error))
      {
        // A transport error ends polling at once instead of retrying.
        promise.Reject(new Exception("Error obtaining file ID for export " + exportID + ": " + www.error));
        return;
      }

      if (IsExportStatusOk(www.text))
      {
        var fileID = ReadFileIdFromResponse(www.text);
        promise.Resolve(fileID);
      }
      else
      {
        // The export is not finished yet, so another request is scheduled after the interval. It
        // reuses the same promise and deadline, so the caller sees a single result.
        WaitAsync(_pollInterval).Done(() => RequestExportedFileIdAsync(exportID, promise, timeoutTime));
      }
    }

    private IPromise<string> RequestEpisodeDownloadUrlAsync(string fileID)
    {
      var promise = new Promise<string>();
      var query = @"{""query"":""query fetchFile($fileId: String!) { files(fileId: $fileId) { url } }"",""variables"":{""fileId"":""" + fileID + @"""}}";
      var postData = Encoding.UTF8.GetBytes(query);
      var www = new WWW(_session.Url + _graphQlUriPath, postData, GamebookPortalHelper.GetRequestHeaders(_session.Cookie));

      WWWRunner.RunWWW(www, () => OnFinishRequestEpisodeDownloadUrl(www, fileID, promise));
      return promise;
    }

    private void OnFinishRequestEpisodeDownloadUrl(WWW www, string fileID, Promise<string> promise)
    {
      // A transport error and an error reported in the response body both reject.
      if (string.IsNullOrEmpty(www.error) && string.IsNullOrEmpty(GamebookPortalHelper.ReadErrorFromResponse(www.text)))
      {
        var url = ReadEpisodeDownloadUrlFromResponse(www.text);
        promise.Resolve(url);
      }
      else
      {
        promise.Reject(new Exception("Error obtaining episode download URL for file ID " + fileID + ": " + www.error));
      }
    }

    private IPromise DownloadExportedEpisodeZipAsync(string url, string downloadPath)
    {
      // Resolves once the file has been written to downloadPath; the promise carries no data.
      return FileDownloader.DownloadFileAsync(url, downloadPath);
    }

    private void OnFinishDownloadExportedEpisodeZip(WWW www, string url, Promise<byte[]> promise)
    {
      if (string.IsNullOrEmpty(www.error))
      {
        promise.Resolve(www.bytes);
      }
      else
      {
        promise.Reject(new Exception("Error downloading episode at " + url + ": " + www.error));
      }
    }

    private string ReadExportIdFromResponse(string response)
    {
      var jToken = JToken.Parse(response);
      var exportID = jToken.Value<string>("exportId");
      return exportID;
    }

    private string ReadFileIdFromResponse(string response)
    {
      var data = ReadExportDataJsonFromResponse(response);
      var fileID = data.Value<string>("fileId");
      return fileID;
    }

    private bool IsExportStatusOk(string response)
    {
      var data = ReadExportDataJsonFromResponse(response);
      var status = data.Value<string>("status");

      // DONE and WARNING both count as finished. Any other status, or none, keeps the polling
      // going.
      return status == _exportDoneStatus || status == _exportWarningStatus;
    }

    private JObject ReadExportDataJsonFromResponse(string response)
    {
      var jToken = JToken.Parse(response);
      var data = jToken.Value<JObject>("data");
      var exports = data.Value<JArray>("exports");

      // An empty or missing exports array yields an empty object, so status and fileId read as
      // null instead of throwing.
      return (exports != null && exports.Count > 0)
        ? exports[0].Value<JObject>()
        : new JObject();
    }

    private string ReadEpisodeDownloadUrlFromResponse(string response)
    {
      var jToken = JToken.Parse(response);
      var data = jToken.Value<JObject>("data");
      var files = data.Value<JArray>("files");
      // Takes the URL of the first file returned for the ID.
      var url = files[0].Value<string>("url");
      return url;
    }

    private string GetExportEpisodeUrl(string targetUrl, string projectId, string episodeId)
    {
      // Plain concatenation, so targetUrl must carry its own trailing separator. Example: "base/",
      // "p1" and "e1" give "base/p1/episodeZip?/e1".
      return targetUrl + projectId + "/episodeZip?/" + episodeId;
    }

    private IPromise WaitAsync(float seconds)
    {
      var promise = new Promise();
      // In the editor outside play mode, this blocks the calling thread for the whole interval and
      // resolves before returning; 15 seconds becomes a 15000-millisecond sleep. Otherwise a
      // coroutine resolves the promise after the wait.
      if (IsRunningInEditMode())
      {
        Thread.Sleep((int)(seconds * 1000));
        promise.Resolve();
      }
      else
      {
        UnityRuntime.StartCoroutine(WaitAsync(seconds, promise));
      }
      return promise;
    }

    private IEnumerator WaitAsync(float seconds, IPendingPromise promise)
    {
      yield return new WaitForSeconds(seconds);
      promise.Resolve();
    }

    private bool IsRunningInEditMode()
    {
      // True only in the editor while not in play mode.
      return Application.isEditor && !Application.isPlaying;
    }
  }
}
