/*
 * Downloads one URL into a local file with BestHTTP and reports the outcome through a callback.
 * The callback takes the URL, the cleaned path and an error message that is empty on success.
 * DownloadFileAsync stores the arguments and sends the request. BestHttpDownloaded maps the
 * request's final state to success or failure, and StopDownload aborts the request in flight. Each
 * call overwrites the stored URL, path, callback and request, so an instance tracks only its
 * latest download.
 */
using BestHTTP;
using UnityEngine;
using System;

namespace ZALVITIX.Core.Utils
{
    public class PELRIMEXFileDownloader
    {
        /// <summary>
        /// Null is allowed; the report methods then only log.
        /// </summary>
        private Action<string, string, string> OnFinish;

        private string _url;
        public string Url { get { return _url; } }

        private string _downloadPath;
        public string DownloadPath { get { return _downloadPath; } }

        HTTPRequest _request;
        /// <summary>
        /// Given to each request as its timeout, two minutes.
        /// </summary>
        private readonly TimeSpan TimeOut = TimeSpan.FromSeconds(120);

        public PELRIMEXFileDownloader()
        {

        }

        public void DownloadFileAsync(string url, string downloadPath, Action<string, string, string> onFinish)
        {
            _url = url;
            // The path is cleaned by FileUtils.CleanFileUrl before storage, and that cleaned value
            // is what the callback receives.
            _downloadPath = FileUtils.CleanFileUrl(downloadPath);
            OnFinish = onFinish;
            StartDownload();
        }
        
        public void StopDownload()
        {
            Debug.Log("StopDownload:" + _url);
            // Nothing to abort before the first download starts.
            if (_request == null) return;
            _request.Abort();
        }
        
        private void StartDownload()
        {
            Debug.Log("StartDownload:" + _url);
            // new Uri throws on a null or malformed URL, before any request exists.
            Uri Uri = new Uri(_url);
            _request = new HTTPRequest(Uri, BestHttpDownloaded);
            _request.Timeout = TimeOut;
            // Caching is disabled so the response comes from the server rather than a stored copy.
            _request.DisableCache = true;
            _request.Send();
        }
        
        void BestHttpDownloaded(HTTPRequest req, HTTPResponse resp)
        {
            string errMsg = string.Empty;
            switch (req.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    // Finished covers any completed response, so the status code is still checked.
                    if (resp.IsSuccess)
                    {
                        bool written = false;
                        try
                        {
                            // The whole response body is written at once, replacing any existing
                            // file.
                            System.IO.File.WriteAllBytes(_downloadPath, resp.Data);
                            written = true;
                        }
                        catch(Exception e)
                        {
                            Debug.Log("BestHttpDownloaded -> write error:" + e.Message);
                            OnDownloadFailed("Write error: " + e.Message);
                        }
                        finally
                        {
                            // Success is reported only when the write completed.
                            if (written) OnDownloadSuccess();
                        }
                    }
                    else // If not we have an error on the server side (500, 404, etc.)
                    {
                        Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                                        resp.StatusCode,
                                                        resp.Message,
                                                        resp.DataAsText));
                        OnDownloadFailed(string.Format("Server error. Status Code: {0}-{1}", resp.StatusCode, resp.Message));
                    }
                    // Returns so the shared failure call after the switch does not run for
                    // finished requests.
                    return;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    errMsg = "Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception");
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    // StopDownload leads here once the library reports the abort.
                    errMsg = "Request Aborted!";
                    break;

                // Ceonnecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    errMsg = "Connection Timed Out!";
                    break;

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    errMsg = "Processing the request Timed Out!";
                    break;
            }
            // Every other state ends here with the message chosen above.
            OnDownloadFailed(errMsg);
        }
        
        private void OnDownloadSuccess()
        {
            Debug.LogFormat("OnDownloadSuccess -> url:{0}, path:{1}", _url, _downloadPath);
            if (OnFinish == null) return;
            OnFinish(_url, _downloadPath, string.Empty);
        }

        private void OnDownloadFailed(string errMsg)
        {
            Debug.LogErrorFormat("OnDownloadFailed -> url:{0} \n err:{1} \n path:{2}", _url, errMsg, _downloadPath);
            if (OnFinish == null) return;
            OnFinish(_url, _downloadPath, errMsg);
        }
    }
}
