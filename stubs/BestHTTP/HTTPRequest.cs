// Stand-in for BestHTTP's HTTPRequest (outside code): the request is made by System.Net.Http.HttpClient
// (file:// reads the disk) and its callback is delivered on the main thread, from a later frame.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public class HTTPRequest
    {
        private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(20) })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        private CancellationTokenSource _cancel;
        private Task<HTTPResponse> _task;
        private bool _aborted;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            Callback = callback;
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; private set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        /// <summary>Time allowed for the whole request, connection included.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>The stand-in keeps no cache, so every request reaches the server either way.</summary>
        public bool DisableCache { get; set; }

        public HTTPRequestStates State { get; internal set; }

        public HTTPResponse Response { get; private set; }

        public Exception Exception { get; private set; }

        internal string Server { get { return Uri.IsFile ? "file" : Uri.Host + ":" + Uri.Port; } }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Queued;
            HTTPManager.Enqueue(this);
            return this;
        }

        public void Abort()
        {
            if (State == HTTPRequestStates.Initial || State >= HTTPRequestStates.Finished) return;
            _aborted = true;
            if (_cancel != null) _cancel.Cancel();
            else HTTPManager.Dequeue(this);
        }

        internal bool IsDone { get { return _aborted && _task == null || _task != null && _task.IsCompleted; } }

        internal void Start()
        {
            State = HTTPRequestStates.Processing;
            _cancel = new CancellationTokenSource();
            // BestHTTP counts Timeout only once the connection is made and has a separate
            // ConnectTimeout for each request. Here this one timer runs from the moment the
            // request leaves the queue, and connecting is limited by the shared client's fixed 20
            // seconds.
            _cancel.CancelAfter(Timeout);
            _task = Fetch(_cancel.Token);
        }

        private async Task<HTTPResponse> Fetch(CancellationToken token)
        {
            if (Uri.IsFile)
            {
                string path = Uri.LocalPath;
                if (!File.Exists(path)) return new HTTPResponse(404, "Not Found", new byte[0]);
                return new HTTPResponse(200, "OK", await File.ReadAllBytesAsync(path, token));
            }
            try
            {
                // This always sends a GET with no body, whereas BestHTTP's request can use other
                // methods and carry a body.
                using (var response = await Client.GetAsync(Uri, token))
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync(token);
                    return new HTTPResponse((int)response.StatusCode, response.ReasonPhrase, data);
                }
            }
            catch (OperationCanceledException e) when (!token.IsCancellationRequested)
            {
                throw new TimeoutException("Connection timed out", e);
            }
        }

        /// <summary>Sets the final state from the finished task and calls the callback (main thread).</summary>
        internal void Finish()
        {
            if (_aborted) State = HTTPRequestStates.Aborted;
            else if (_task.Status == TaskStatus.RanToCompletion)
            {
                Response = _task.Result;
                State = HTTPRequestStates.Finished;
            }
            else if (_task.IsCanceled) State = HTTPRequestStates.TimedOut;
            else
            {
                Exception = _task.Exception.GetBaseException();
                State = Exception is TimeoutException ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.Error;
            }
            if (_cancel != null) _cancel.Dispose();
            if (Callback != null) Callback(this, Response);
        }
    }
}
