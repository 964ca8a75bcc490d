/*
 * Collects per-book play statistics on a persistent singleton GameObject and reports them through
 * the platform interface. A chapter start records a click and starts a repeating send timer; each
 * later TriggerOneClick adds one click plus the time since the previous click, moves that sample
 * into PELRIMEXPlayDataStorage and zeroes the counters. Sending takes every pending entry, clears
 * the pending set and runs one SendPlayData request at a time: while one is in flight, others wait
 * in a queue, and each finished request, resolved or rejected, starts the next. Only resolved
 * sends are subtracted from the stored totals.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.PELRIMEX;
using PELRIMEX.Adapter;
using UnityEngine;

namespace PELRIMEX
{
    public class PELRIMEXStatistics : MonoBehaviour
    {
        /// <summary>
        /// Used as both the first delay and the period of the send timer.
        /// </summary>
        readonly int SendInterval = 10 * 60; //单位秒

        private static PELRIMEXStatistics _instance;

        private PELRIMEXPlayData _playData = new PELRIMEXPlayData();

        private float _lastClickTime;

        private static IPlatformInterface _platformInterface;

        private static PELRIMEXPlayDataStorage _playDataStorage;

        private bool _isSendingPlayData = false;

        private Queue<Action> _pendingTasks = new Queue<Action>();

        public static PELRIMEXStatistics Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Created on first access; _platformInterface and _playDataStorage are
                    // assigned only here, before Start can run, and Start needs both.
                    _instance = new GameObject(typeof(PELRIMEXStatistics).Name).AddComponent<PELRIMEXStatistics>();
                    _platformInterface = PlatformInterfaceProvider.Interface;
                    _playDataStorage = PELRIMEXPlayDataStorage.Instance;

                    DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        void Awake()
        {
        }

        private void Start()
        {
            _playDataStorage.ReadDataFromPrefs();
            SendStorageData();
        }


        public void OnChapterStarted(ZALVITIX.GraphicNovelClient.Control.StartChapterArgs args)
        {
            OnChapterStarted(args.Chapter.Book.ID);
        }

        public void OnChapterStarted(string bookId)
        {
            // Reset clears the previous book and the last-click time, so the click below counts as
            // a first click with zero stay time.
            Reset();

            _playData.bookID = bookId;

            Debug.Log("[PELRIMEXStatistics] OnChapterStarted, BookID:" + _playData.bookID);

            TriggerOneClick();
            StartTimer();
        }

        public void OnExitGame(Chapter chapter)
        {
            OnExitGame(chapter.Book.ID);
        }

        public void OnExitGame(string bookId)
        {
            StopTimer();

            string recBookID = bookId;

            Debug.Log("[PELRIMEXStatistics] OnExitGame, BookID:" + recBookID);

            // A different ID only logs a warning; pending data is still sent and the state reset.
            if (recBookID != _playData.bookID)
            {
                Debug.LogWarningFormat("BookID has Changed:{0} -> {1}", _playData.bookID, recBookID);
            }

            SendStorageData();
            Reset();
        }

        #region private methods

        public void TriggerOneClick()
        {
            if (string.IsNullOrEmpty(_playData.bookID))
            {
                return;
            }

            _playData.clickCount++;

            //记录时长
            float curTime = Time.realtimeSinceStartup;
            // Example: clicks at 100 s and 130 s after start give a first sample of 1 click and 0
            // s, then a second of 1 click and 30 s, because each save zeroes the counters.
            if (_lastClickTime > float.Epsilon)
            {
                //与上次点击时间的差值
                float diffTime = curTime - _lastClickTime;
                _playData.stayTime += diffTime;
            }
            else
            {
                //第一次点击的时候停留时间设置为0，为了过滤用户进读书后到继续游戏的时间
                _playData.stayTime = 0f;
            }

            _lastClickTime = curTime;

            //执行插入Storage操作
            SaveDataToStorage();
        }

        private void Reset()
        {
            _playData.Clear();
            _lastClickTime = 0f;
        }

        private void StartTimer()
        {
            // Uses the method name as a string, so renaming OnTimer stops the timer without a
            // compile error.
            InvokeRepeating("OnTimer", SendInterval, SendInterval);
        }

        private void StopTimer()
        {
            // Cancels every Invoke on this component, not only the send timer.
            CancelInvoke();
        }

        private void OnTimer()
        {
            SendStorageData();
        }

        private void SaveDataToStorage()
        {
            // Stores a copy, since _playData is zeroed right after and keeps being reused.
            PELRIMEXPlayData playDataTemp = new PELRIMEXPlayData(this._playData);
            _playDataStorage.SavePlayData(playDataTemp);
            this._playData.ResetCount();
        }

        private void SendStorageData()
        {
            //获取要发送的数据
            Dictionary<string, PELRIMEXPlayData> dict = _playDataStorage.GetPendingPlayData();
            // Every pending entry is handed off before the dictionary is cleared; a rejected send
            // is not queued again, so its amounts remain only in the stored totals until the next
            // start-up reads them back.
            if (dict != null)
            {
                foreach (var kv in dict)
                {
                    SendPlayData(kv.Value);
                }
            }

            //清空待发送队列
            _playDataStorage.ClearPendingPlayData();
        }


        private void SendPlayData(PELRIMEXPlayData playData)
        {
            Action sendAction = () => { SendAction(playData); };
            PerformOrQueueSendTask(sendAction);
        }

        private void SendAction(PELRIMEXPlayData playData)
        {
            // Set before the call, so sends triggered while this request is in flight are queued.
            _isSendingPlayData = true;

            try
            {
                _platformInterface.SendPlayData(playData.bookID, Mathf.RoundToInt(playData.stayTime),
                    playData.clickCount).Done(
                    jsonResponse => { OnSendPlayDataResolve(playData); },
                    ex => { OnSendPlayDataReject(ex); }
                );
            }
            catch (Exception e)
            {
                Debug.LogError("PELRIMEXStatistics error===" + e.Message);
            }
        }

        private void PerformOrQueueSendTask(Action task)
        {
            if (_isSendingPlayData)
            {
                _pendingTasks.Enqueue(task);
            }
            else
            {
                task();
            }
        }

        private void OnSendPlayDataResolve(PELRIMEXPlayData playData)
        {
            Debug.Log("[PELRIMEXStatistics] OnSendPlayDataResolve");

            //删除统计数据
            _playDataStorage.RemovePlayData(playData);

            OnSendPlayDataFinish();
        }

        private void OnSendPlayDataReject(Exception ex)
        {
            Debug.Log("[PELRIMEXStatistics] OnSendPlayDataReject:" + ex.Message);

            OnSendPlayDataFinish();
        }

        private void OnSendPlayDataFinish()
        {
            _isSendingPlayData = false;

            if (_pendingTasks.Count > 0)
            {
                // Only one queued task starts here; it sets the flag again, and its own completion
                // starts the next.
                _pendingTasks.Dequeue()();
            }
        }

        #endregion

        private void OnApplicationFocus(bool focus)
        {
            // Losing focus is treated like a pause.
            OnApplicationPause(!focus);
        }

        private void OnApplicationPause(bool pause)
        {
            // On pause the time since the last click is recorded first, then Reset clears the book
            // ID, so resume and later clicks are ignored until the next chapter start.
            TriggerOneClick();

            if (pause)
            {
                Reset();
            }
        }

        private void OnApplicationQuit()
        {
            TriggerOneClick();
        }
    }
}
