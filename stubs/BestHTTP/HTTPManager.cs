// Stand-in for BestHTTP's HTTPManager (outside code): queues requests, runs at most
// MaxConnectionPerServer at once per server, and from a hidden behaviour's Update hands finished
// requests to their callbacks on the main thread.
using System.Collections.Generic;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        private static readonly List<HTTPRequest> _queued = new List<HTTPRequest>();
        private static readonly List<HTTPRequest> _running = new List<HTTPRequest>();
        private static Runner _runner;

        public static byte MaxConnectionPerServer { get; set; } = 4;

        internal static void Enqueue(HTTPRequest request)
        {
            if (_runner == null)
            {
                _queued.Clear();
                _running.Clear();
                var go = new GameObject("HTTP Update Runner");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }
            _queued.Add(request);
        }

        internal static void Dequeue(HTTPRequest request)
        {
            _queued.Remove(request);
            _running.Add(request);
        }

        private static void OnUpdate()
        {
            foreach (var request in _queued.ToArray())
            {
                int busy = _running.FindAll(r => r.Server == request.Server).Count;
                if (busy >= System.Math.Max(1, (int)MaxConnectionPerServer)) continue;
                _queued.Remove(request);
                _running.Add(request);
                request.Start();
            }
            foreach (var request in _running.ToArray())
            {
                if (!request.IsDone) continue;
                _running.Remove(request);
                request.Finish();
            }
        }

        private sealed class Runner : MonoBehaviour
        {
            private void Update()
            {
                OnUpdate();
            }
        }
    }
}
