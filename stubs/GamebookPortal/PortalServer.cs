// Stand-in for the authoring portal (outside code): its GraphQL endpoint, export jobs and file downloads, over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GamebookPortal
{
    /// <summary>
    /// Answers POST /graphql (mutation login; queries projects, exports, files), GET on an export
    /// target's exportUrl (starts an export job) and GET on a finished export's file URL (the
    /// episode zip its caller handed over). Every request but login and the file download needs the
    /// SESSION_ID cookie that login hands out. An export job reports PENDING until it has been
    /// polled PollsUntilDone times, then DONE with the ID of its file.
    /// </summary>
    public class PortalServer : IDisposable
    {
        private class Export
        {
            public JObject Json;
            public int Polls;
            public byte[] Zip;
        }

        /// <summary>The portal's address, with no trailing slash (what TargetUrl holds).</summary>
        public string Url { get; private set; }

        /// <summary>How many status queries an export job answers before it is DONE.</summary>
        public int PollsUntilDone = 2;

        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private readonly JArray _projects = new JArray();
        private readonly Dictionary<string, byte[]> _targetZips = new Dictionary<string, byte[]>();
        private readonly List<Export> _exports = new List<Export>();
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private int _nextId;

        /// <summary>Starts listening on 127.0.0.1 at the given port, or at a free one for 0.</summary>
        public PortalServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "PortalServer" };
            _thread.Start();
        }

        public void AddUser(string username, string password)
        {
            lock (_lock) _passwords[username] = password;
        }

        public void AddProject(string id, string name, string type)
        {
            lock (_lock) _projects.Add(new JObject { { "_id", id }, { "type", type }, { "name", name }, { "exportTargets", new JArray() } });
        }

        /// <summary>An export target (an episode) of a project; its exports give out episodeZip.</summary>
        public void AddExportTarget(string projectId, string id, string name, byte[] episodeZip)
        {
            lock (_lock)
            {
                foreach (JObject project in _projects)
                    if ((string)project["_id"] == projectId)
                        ((JArray)project["exportTargets"]).Add(new JObject
                        {
                            { "_id", id }, { "name", name }, { "type", "episodeZip" }, { "body", new JObject() },
                            { "exportUrl", Url + "/export/" + projectId + "/episodeZip/" + id }
                        });
                _targetZips[id] = episodeZip;
            }
        }

        public void Dispose()
        {
            _listener.Close();
            _thread.Join(1000);
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    lock (_lock) Handle(context);
                }
                catch (Exception e)
                {
                    Send(context, 500, Encoding.UTF8.GetBytes(e.Message), "text/plain");
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            var cookie = request.Cookies["SESSION_ID"];
            bool signedIn = cookie != null && _sessions.ContainsKey(cookie.Value);

            if (request.HttpMethod == "POST" && path.Length == 1 && path[0] == "graphql")
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                SendJson(context, 200, GraphQl(body, signedIn));
            }
            else if (request.HttpMethod == "GET" && path.Length == 4 && path[0] == "export" && path[2] == "episodeZip")
            {
                if (!signedIn)
                    SendJson(context, 401, new JObject { { "error", "Not authenticated" } });
                else if (!_targetZips.ContainsKey(path[3]))
                    SendJson(context, 404, new JObject { { "error", "No export target " + path[3] } });
                else
                    SendJson(context, 200, new JObject { { "exportId", StartExport(path[1], path[3]) } });
            }
            else if (request.HttpMethod == "GET" && path.Length == 3 && path[0] == "files" && _files.ContainsKey(path[1]))
            {
                Send(context, 200, _files[path[1]], "application/zip");
            }
            else
            {
                SendJson(context, 404, new JObject { { "error", "Not found" } });
            }
        }

        private string StartExport(string projectId, string targetId)
        {
            var id = "export-" + ++_nextId;
            // Newest first, as the portal lists them; created is a JavaScript Date string.
            _exports.Insert(0, new Export
            {
                Zip = _targetZips[targetId],
                Json = new JObject
                {
                    { "_id", id }, { "projectId", projectId }, { "type", "episodeZip" }, { "status", "PENDING" },
                    { "created", DateTime.UtcNow.ToString("ddd MMM dd yyyy HH:mm:ss 'GMT+0000 (UTC)'", CultureInfo.InvariantCulture) },
                    { "fileId", null }, { "episodeId", targetId }
                }
            });
            return id;
        }

        private JObject GraphQl(string body, bool signedIn)
        {
            try
            {
                var request = JObject.Parse(body);
                var operation = new GraphQlParser((string)request["query"], request["variables"] as JObject ?? new JObject()).Parse();
                var data = new JObject();
                foreach (var field in operation.Selection)
                {
                    if ((field.Name == "login") != (operation.Type == "mutation"))
                        throw new InvalidOperationException("Cannot query field \"" + field.Name + "\" on type \"" + (operation.Type == "mutation" ? "Mutation" : "Query") + "\".");
                    if (field.Name != "login" && !signedIn)
                        throw new InvalidOperationException("Not authenticated");
                    data[field.Alias] = GraphQlField.Project(Resolve(field), field.Selection);
                }
                return new JObject { { "data", data } };
            }
            catch (Exception e)
            {
                // Any failure, in parsing or in one field, drops every field already resolved and
                // answers data null, whereas GraphQL nulls only the failing field and leaves data
                // out when the query does not parse.
                return new JObject { { "errors", new JArray(new JObject { { "message", e.Message } }) }, { "data", null } };
            }
        }

        private JToken Resolve(GraphQlField field)
        {
            switch (field.Name)
            {
                case "login":
                    string password;
                    var username = field.Arg("username");
                    if (username == null || !_passwords.TryGetValue(username, out password) || password != field.Arg("password"))
                        throw new InvalidOperationException("Invalid username or password");
                    var hash = Guid.NewGuid().ToString("N");
                    _sessions[hash] = username;
                    return new JObject { { "_id", "user-" + username }, { "hash", hash } };
                case "projects":
                    return _projects;
                case "exports":
                    var result = new JArray();
                    foreach (var export in _exports)
                    {
                        if (field.Arg("exportId") != null && field.Arg("exportId") != (string)export.Json["_id"]) continue;
                        if (field.Arg("episodeId") != null && field.Arg("episodeId") != (string)export.Json["episodeId"]) continue;
                        if (field.Arg("exportId") != null && (string)export.Json["status"] != "DONE" && ++export.Polls >= PollsUntilDone)
                        {
                            var fileId = "file-" + ++_nextId;
                            _files[fileId] = export.Zip;
                            export.Json["status"] = "DONE";
                            export.Json["fileId"] = fileId;
                        }
                        result.Add(export.Json);
                    }
                    return result;
                case "files":
                    var files = new JArray();
                    var id = field.Arg("fileId");
                    if (id != null && _files.ContainsKey(id))
                        files.Add(new JObject { { "_id", id }, { "url", Url + "/files/" + id + "/episode.zip" } });
                    return files;
                default:
                    throw new InvalidOperationException("Cannot query field \"" + field.Name + "\" on type \"Query\".");
            }
        }

        private static void SendJson(HttpListenerContext context, int status, JObject json)
        {
            Send(context, status, Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None)), "application/json");
        }

        private static void Send(HttpListenerContext context, int status, byte[] body, string contentType)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
