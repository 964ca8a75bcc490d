/*
 * Queues asset package downloads and works through them in parallel chains, skipping any package
 * whose cached copy is at least as new as the requested timestamp. Callers can enqueue tasks with
 * AddTask and then call StartAllTask. Alternatively, DownloadFileAsync puts a URL at the front of
 * the queue and returns a promise that is settled when that URL finishes. Each chain takes the
 * head of the input list and holds it in the pending list until the download callback matches it
 * by cache path. It then confirms the cache write on success, raises the success or failure event,
 * and pulls the next task. Reset empties both lists and sets a flag that makes later callbacks do
 * nothing.
 */
using BestHTTP;
using ZALVITIX.Core;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovelClient;
using PELRIMEX;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RSG;

public sealed class PELRIMEXAssetPackageDownloadManager : Singleton<PELRIMEXAssetPackageDownloadManager>
{
    /// <summary>
    /// Number of chains StartAllTask opens; it is also cast to byte for the per-server connection
    /// limit, so a value of 256 becomes 0 there.
    /// </summary>
    private int _threadCount = 1;
    public event Action<AssetPackageMetadata> OneTaskSuccessEvent;
    public event Action<string, string, string> OneTaskFailedEvent;

    private List<TaskData> _inputList;
    private List<PendingData> _pendingList;
    /// <summary>
    /// Keyed by URL, so a second DownloadFileAsync for the same URL replaces the earlier promise in
    /// this map.
    /// </summary>
    private Dictionary<string, Promise> _pendingPromise;
    /// <summary>
    /// Set by Reset and cleared by StartAllTask; while set, OnDownloadFinish ignores results and
    /// starts nothing.
    /// </summary>
    private bool _bReset;
    private IAssetPackageCacheReader _cacheReader;
    private IAssetPackageCacheWriter _cacheWriter;


    public void SetAssetPackageCache(IAssetPackageCacheReader cacheReader, IAssetPackageCacheWriter cacheWriter)
    {
        _cacheReader = cacheReader;
        _cacheWriter = cacheWriter;
    }


    public override void Init()
    {
        base.Init();
        _inputList = new List<TaskData>();
        _pendingList = new List<PendingData>();
        _pendingPromise = new Dictionary<string, Promise>();
    }

    #region Async Mode
    public void AddTask(string url, AssetPackageMetadata metadata)
    {
        TaskData task = new TaskData { url = url,  metadata = metadata};
        _inputList.Add(task);
    }

    public IPromise DownloadFileAsync(string inputUrl, AssetPackageMetadata inputMetadata)
    {
        // Registered first: a package already cached finishes inside StartAllTask.
        Promise promise = new Promise();
        _pendingPromise[inputUrl] = promise;
        Debug.LogFormat("Add pending download:{0}, count:{1}", inputUrl, _pendingPromise.Count);
        // With downloads already in flight, no new chain is opened; the URL only goes to the queue
        // head so the next chain that finishes takes it.
        if (_pendingList != null && _pendingList.Count > 0)
        {
            // Already downloading: the promise is settled when that download's result reaches
            // TriggerFinishEvent, which looks promises up by URL.
            PendingData existPendingItem = _pendingList.FirstOrDefault(item => item.downloader.Url == inputUrl);
            if (existPendingItem != null)
            {
                Debug.Log("Wait for pending data download:" + inputUrl);
            }
            else
            {
                // A queued entry is moved to index 0 instead of being added twice.
                int existIndex = _inputList.FindIndex(item => item.url == inputUrl);
                if(existIndex >= 0)
                {
                    var existItem = _inputList[existIndex];
                    _inputList.RemoveAt(existIndex);
                    _inputList.Insert(0, existItem);
                    Debug.LogFormat("Wait for inputlist download, index:{0}, url:{1}", existIndex, inputUrl);
                }
                else
                {
                    var newTask = new TaskData
                    {
                        url = inputUrl,
                        metadata = inputMetadata
                    };
                    _inputList.Insert(0, newTask);
                }
            }
        }
        else
        {
            var newTask = new TaskData
            {
                url = inputUrl,
                metadata = inputMetadata
            };
            _inputList.Insert(0, newTask);
            StartAllTask();
        }

        return promise;
    }


    /// <summary>
    /// Counts only tasks not yet started; downloads in the pending list are not included.
    /// </summary>
    public int GetTaskCount()
    {
        if (_inputList == null || _inputList.Count <= 0)
            return 0;
        return _inputList.Count;
    }


    public void SetThreadCount(int count)
    {
        _threadCount = count;
    }


    public void StartAllTask()
    {
        _bReset = false;
        // HTTPManager.MaxConnectionPerServer is a global BestHTTP setting, so this limit applies
        // to every request to the same server, not only these downloads.
        HTTPManager.MaxConnectionPerServer = (byte)_threadCount;
        Debug.Log("processorCount:" + _threadCount);
        Debug.Log("MaxConnectionPerServer:" + HTTPManager.MaxConnectionPerServer);
        for (int i = 0; i < _threadCount; ++i)
        {
            StartOneTask();
        }
    }


    public void Reset()
    {
        _bReset = true;
        _inputList.Clear();
        foreach(var item in _pendingList)
        {
            item.downloader.StopDownload();
        }
        _pendingList.Clear();
    }


    void StartOneTask()
    {
        if (_inputList.Count <= 0)
        {
            return;
        }

        // Always takes the head, so URLs inserted at index 0 by DownloadFileAsync run before tasks
        // added with AddTask.
        TaskData task = _inputList[0];
        _inputList.RemoveAt(0);

        if (HasValidCachedAssetPackage(task.metadata.ID, task.metadata.Timestamp))
        {
            TriggerFinishEvent(task.url, task.metadata);
            // A cache hit opens no download, so the chain continues through the main-thread queue
            // instead of waiting for a callback.
            DDOLSingleton<AsyncAction>.Instance.QueueOnMainThread(() => { StartOneTask(); });
        }
        else
        {
            PELRIMEXFileDownloader downloader = new PELRIMEXFileDownloader();
            // The downloader writes to the cache item's path; the write is confirmed only after a
            // successful result in ProcessTaskResult.
            AssetPackageCacheItem cacheItem = _cacheWriter.CreateCacheItemForAssetPackage(task.metadata);

            PendingData pendingData = new PendingData {
                downloader = downloader,
                cacheItem = cacheItem
            };

            _pendingList.Add(pendingData);

            downloader.DownloadFileAsync(task.url, cacheItem.CachePath, OnDownloadFinish);
        }
    }


    public class TaskData
    {
        public string url;
        public AssetPackageMetadata metadata;
    }

    public class PendingData
    {
        public PELRIMEXFileDownloader downloader;
        public AssetPackageCacheItem cacheItem;
    }

    /// <summary>
    /// An empty errMsg means success; any other text is treated as failure.
    /// </summary>
    void OnDownloadFinish(string url, string downloadPath, string errMsg = "")
    {
        if (_bReset)
            return;

        ProcessTaskResult(url, downloadPath, errMsg);
        // Runs after both success and failure, so one finished download starts one more task and
        // the chain count stays the same.
        StartOneTask();
    }

    void ProcessTaskResult(string url, string downloadPath, string errMsg = "")
    {
        if (_pendingList.Count > 0)
        {
            // Results are matched to pending entries by cache path; a result with no matching
            // entry is only logged and raises no event.
            PendingData pendingItem = _pendingList.FirstOrDefault(item => item.cacheItem.CachePath == downloadPath);
            if (pendingItem != null)
            {
                _pendingList.Remove(pendingItem);
            }
            
            if (pendingItem != null)
            {
                if (string.IsNullOrEmpty(errMsg))
                {
                    pendingItem.cacheItem.ConfirmWriteToCache();
                }

                // Metadata comes from the cache item, so a failure still reports the package's
                // AbsolutePath to OneTaskFailedEvent.
                TriggerFinishEvent(url, pendingItem.cacheItem.Metadata, errMsg);
            }
            else
            {
                Debug.LogFormat("Cann't find {0} in pending queue.", downloadPath);
            }
        }
        else
        {
            Debug.LogFormat("Pending queue is empty while task finish {0}.", downloadPath);
        }
    }

    /// <summary>
    /// Events fire for every finished task. Promises exist only for URLs requested through
    /// DownloadFileAsync; for example, an AddTask URL raises OneTaskSuccessEvent, but no promise is
    /// resolved.
    /// </summary>
    void TriggerFinishEvent(string url, AssetPackageMetadata metadata, string errMsg = "")
    {
        if(string.IsNullOrEmpty(errMsg))
        {
            if (OneTaskSuccessEvent != null)
            {
                OneTaskSuccessEvent(metadata);
            }

            if (_pendingPromise.ContainsKey(url))
            {
                Debug.Log("pending promise resolve:" + url);
                _pendingPromise[url].Resolve();
                _pendingPromise.Remove(url);

                // The blocker is hidden once the last outstanding promise is settled, whether it
                // was resolved or rejected.
                if (_pendingPromise.Count <= 0)
                {
                    Debug.Log("All pending promise finish.");
                    LoadingBlocker.Instance?.Hide(false);
                }
            }
        }
        else
        {
            if (OneTaskFailedEvent != null)
            {
                OneTaskFailedEvent(url, metadata.AbsolutePath, errMsg);
            }

            if (_pendingPromise.ContainsKey(url))
            {
                Debug.LogErrorFormat("pending promise reject:{0}, err:{1}", url, errMsg);
                _pendingPromise[url].Reject(new Exception(errMsg));
                _pendingPromise.Remove(url);

                if (_pendingPromise.Count <= 0)
                {
                    Debug.Log("All pending promise finish.");
                    LoadingBlocker.Instance?.Hide(false);
                }
            }
        }
    }

    bool HasValidCachedAssetPackage(string assetPackageID, Timestamp timestamp)
    {
        bool isValid = false;
        if(_cacheReader.HasCachedAssetPackage(assetPackageID))
        {
            var existAssetPackage = _cacheReader.GetCachedAssetPackage(assetPackageID);
            // An equal timestamp counts as valid. A cached copy stamped 5 satisfies a request
            // stamped 5 but not one stamped 6.
            isValid = existAssetPackage.Timestamp >= timestamp;            
        }
        return isValid;
    }
    #endregion

}
