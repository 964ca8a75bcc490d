// Stand-in for the native host app (outside code): answers the Java calls the Unity player makes on the app's activity.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NativeApp
{
    /// <summary>
    /// The phone app that hosts the Unity player. Attach() makes it answer AndroidJavaObject calls on
    /// the activity; it answers each call that names a callback through UnitySendMessage to the
    /// receiver object on the next frame, as the real app does from its own thread. HTTP requests go
    /// to its game server; files, images and the rating view are handled on the device.
    /// </summary>
    public class NativeHost
    {
        public const string ActivityClassName = "com.unity3d.player.UnityPlayer.currentActivity";

        public NativeHost(GameServer server = null)
        {
            Server = server ?? new GameServer();
        }

        public GameServer Server { get; private set; }

        /// <summary>The GameObject that receives the replies.</summary>
        public string ReceiverName { get; set; } = "AndroidPlatformWrapper";

        /// <summary>Whether the user rates the app when the rating view is shown.</summary>
        public bool RatesWhenAsked { get; set; } = true;

        /// <summary>Each ShowPlatform call, with its chapter-completed flag.</summary>
        public readonly List<bool> PlatformShows = new List<bool>();
        public int NextChapterRequests { get; private set; }
        public int RatingViewsShown { get; private set; }
        public readonly List<string> SharedImages = new List<string>();
        public readonly List<string> SavedImages = new List<string>();

        /// <summary>The game asked to show the app again (the flag tells whether a chapter was completed).</summary>
        public event Action<bool> PlatformShown;

        /// <summary>The game asked for the next chapter; the app answers by starting it.</summary>
        public event Action NextChapterRequested;

        public void Attach()
        {
            Engine.AndroidCall = HandleCall;
        }

        public object HandleCall(string className, string method, object[] args)
        {
            if (className != ActivityClassName)
            {
                throw new InvalidOperationException("ClassNotFoundException: " + className);
            }
            switch (method)
            {
                case "httpRequest":
                    Reply((string)args[2], Server.Handle((string)args[0], (string)args[1]));
                    return null;
                case "ShowPlatform":
                    PlatformShows.Add((bool)args[0]);
                    PlatformShown?.Invoke((bool)args[0]);
                    return null;
                case "StartNextChapter":
                    NextChapterRequests++;
                    NextChapterRequested?.Invoke();
                    return null;
                case "UploadFiles":
                    Reply((string)args[1], UploadFiles((string)args[0]));
                    return null;
                case "DownloadFiles":
                    Reply((string)args[1], DownloadFiles((string)args[0]));
                    return null;
                case "ShowEvaluateView":
                    RatingViewsShown++;
                    Reply((string)args[0], RatesWhenAsked ? GameServer.Reply(0, "rated", new JObject(), method) : GameServer.Reply(1, "rating cancelled", null, method));
                    return null;
                case "ALDELIXShareImage":
                    Reply((string)args[1], HandleImage((string)args[0], SharedImages, method));
                    return null;
                case "ALDELIXSaveImage":
                    Reply((string)args[1], HandleImage((string)args[0], SavedImages, method));
                    return null;
                default:
                    throw new InvalidOperationException("NoSuchMethodError: " + method);
            }
        }

        private void Reply(string callbackName, string replyJson)
        {
            Engine.RunNextFrame(() => Engine.UnitySendMessage(ReceiverName, callbackName, replyJson));
        }

        /// <summary>Reads the listed files from the device and keeps them on the server under their full paths.</summary>
        private string UploadFiles(string pathsJson)
        {
            var uploaded = new JArray();
            var missing = new List<string>();
            foreach (var token in JArray.Parse(pathsJson))
            {
                var path = Path.GetFullPath((string)token);
                if (File.Exists(path))
                {
                    Server.Files[path] = File.ReadAllBytes(path);
                    uploaded.Add(path);
                }
                else
                {
                    missing.Add(path);
                }
            }
            if (missing.Count > 0)
            {
                return GameServer.Reply(404, "file not found: " + string.Join(", ", missing), null, "UploadFiles");
            }
            return GameServer.Reply(0, "ok", new JObject { { "files", uploaded } }, "UploadFiles");
        }

        /// <summary>Writes the server's copy of each requested file (folder path to file names) to the device.</summary>
        private string DownloadFiles(string foldersJson)
        {
            var written = new JArray();
            var missing = new List<string>();
            foreach (var folder in JObject.Parse(foldersJson))
            {
                foreach (var name in folder.Value)
                {
                    var path = Path.GetFullPath(Path.Combine(folder.Key, (string)name));
                    byte[] content;
                    if (Server.Files.TryGetValue(path, out content))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllBytes(path, content);
                        written.Add(path);
                    }
                    else
                    {
                        missing.Add(path);
                    }
                }
            }
            if (missing.Count > 0)
            {
                return GameServer.Reply(404, "no such file on the server: " + string.Join(", ", missing), null, "DownloadFiles");
            }
            return GameServer.Reply(0, "ok", new JObject { { "files", written } }, "DownloadFiles");
        }

        private static string HandleImage(string path, List<string> done, string method)
        {
            if (!File.Exists(path))
            {
                return GameServer.Reply(404, "image not found: " + path, null, method);
            }
            done.Add(path);
            return GameServer.Reply(0, "ok", new JObject { { "path", path } }, method);
        }
    }
}
