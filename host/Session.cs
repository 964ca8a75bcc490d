using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using AdminServer;
using NativeApp;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// One run of the client: the engine, the native app, the scenes and the user's commands.
    /// </summary>
    public class Session
    {
        /// <summary>Where the screen and the native app's doings are shown (the game's own console
        /// writes are its log, not the screen).</summary>
        public static TextWriter Out = Console.Out;

        /// <summary>Seconds of game time run after each command before the screen is shown.</summary>
        public static float SettleSeconds = 0.5f;

        public readonly NativeHost App;
        private readonly string _dataFolder;
        public Session(string dataFolder)
        {
            _dataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            Engine.Reset();
            Engine.Configure(dataFolder, RepoPath("ZALVITIX/Resources"), RepoPath("ZALVITIX/StreamingAssets"));
            // A new run is a new process: the client's platform bridge and play data store are made anew.
            foreach (var shared in new[] { typeof(PELRIMEX.Adapter.PlatformInterfaceProvider).GetField("_interface", BindingFlags.Static | BindingFlags.NonPublic),
                typeof(PELRIMEX.PELRIMEXPlayDataStorage).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic) })
                shared.SetValue(null, null);
            App = new NativeHost();
            App.Attach();
            App.PlatformShown += shown => Session.Out.WriteLine("[native app] ShowPlatform(" + shown + "): the app shows its own screens");
            // The admin backend the client's store reaches, serving the store properties the
            // client ships with.
            AdminBackendServer.Current = new AdminBackendServer
            {
                StoreProperties = JObject.Parse(File.ReadAllText(RepoPath("ZALVITIX/StreamingAssets/StoreProperties.json"))),
            };
        }

        /// <summary>The requests that the native app's server and the admin backend got since the
        /// last call, one line each (the saved states themselves left out).</summary>
        public System.Collections.Generic.IEnumerable<string> NewServerRequests()
        {
            for (; _requestsShown < App.Server.Requests.Count; _requestsShown++)
            {
                var request = App.Server.Requests[_requestsShown];
                yield return "[native app] " + request.Key.Trim() + " " + Brief(JObject.Parse(string.IsNullOrEmpty(request.Value) ? "{}" : request.Value));
            }
            var backend = AdminBackendServer.Current;
            for (; backend != null && _eventsShown < backend.Events.Count; _eventsShown++)
                yield return "[admin backend] " + backend.Events[_eventsShown].Key + " " + Brief(backend.Events[_eventsShown].Value);
        }

        private static string Brief(JObject body)
        {
            body = (JObject)body.DeepClone();
            body.Remove("state");
            return body.ToString(Newtonsoft.Json.Formatting.None);
        }

        private int _requestsShown, _eventsShown;

        public static string RepoPath(string relativePath)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "ZALVITIX.sln"))) dir = dir.Parent;
            if (dir == null) dir = new DirectoryInfo(Directory.GetCurrentDirectory());
            return Path.Combine(dir.FullName, relativePath);
        }

        /// <summary>
        /// Copies an example folder into the data folder with "{EXAMPLE}" replaced by its file://
        /// URL, and zips each folder that holds an episode-config.json (an episode package) into
        /// "&lt;folder&gt;.zip" beside it, as the content server hands packages out.
        /// </summary>
        public string PrepareExample(string exampleFolder)
        {
            var target = Path.Combine(_dataFolder, "example");
            if (Directory.Exists(target)) Directory.Delete(target, true);
            var baseUrl = "file://" + target.Replace('\\', '/');
            foreach (var file in Directory.GetFiles(exampleFolder, "*", SearchOption.AllDirectories))
            {
                var destination = Path.Combine(target, Path.GetRelativePath(exampleFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                if (file.EndsWith(".json") || file.EndsWith(".xlf"))
                    File.WriteAllText(destination, File.ReadAllText(file).Replace("{EXAMPLE}", baseUrl));
                else
                    File.Copy(file, destination);
            }
            foreach (var config in Directory.GetFiles(target, "episode-config.json", SearchOption.AllDirectories))
            {
                var folder = Path.GetDirectoryName(config);
                ZipFile.CreateFromDirectory(folder, folder + ".zip");
            }
            return target;
        }

        /// <summary>What a tap on the screen does in the running game (set by the start).</summary>
        public Action OnTap;

        /// <summary>What the native app does when the user opens the game again from its own
        /// screens (set by the start).</summary>
        public Action OnOpen;

        /// <summary>A developer switches the game's debug console on (set by the start).</summary>
        public Action OnConsole;

        /// <summary>Runs one command of the user; false to end the run. An exception thrown by the
        /// game while it handles the input is logged, as Unity's event system does.</summary>
        public bool Command(string line)
        {
            try
            {
                return Run(line);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Engine.CaughtExceptions.Add(e);
                Engine.RunFor(SettleSeconds);
                return true;
            }
        }

        private bool Run(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "quit":
                    return false;
                case "tap":
                    Tap();
                    break;
                case "click":
                    if (!Click(argument)) Session.Out.WriteLine("(nothing to click: " + argument + ")");
                    break;
                case "type":
                    Type(argument);
                    break;
                case "open":
                    if (OnOpen == null) Session.Out.WriteLine("(the native app has nothing to open)");
                    else OnOpen();
                    break;
                case "slide":
                    if (!Slide(argument)) Session.Out.WriteLine("(nothing to slide: " + argument + ")");
                    break;
                case "wait":
                    Engine.RunFor(float.Parse(argument, CultureInfo.InvariantCulture));
                    return true;
                case "console":
                    OnConsole?.Invoke();
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "pause":
                    Engine.ApplicationEvent("OnApplicationPause", true);
                    break;
                case "resume":
                    Engine.ApplicationEvent("OnApplicationPause", false);
                    break;
                case "screen":
                    return true;
                default:
                    Session.Out.WriteLine("commands: tap | click <name or text> | type <text> | slide <name> <value> | wait <seconds> | open | console | back | pause | resume | screen | quit");
                    return true;
            }
            Engine.RunFor(SettleSeconds);
            return true;
        }

        public void Quit()
        {
            Engine.ApplicationEvent("OnApplicationPause", true);
            Application.Quit();
        }

        public static PointerEventData Pointer()
        {
            return new PointerEventData(EventSystem.current);
        }

        public void Tap()
        {
            OnTap?.Invoke();
        }

        /// <summary>Clicks the active button (or other clickable) whose object name or text is the given one.</summary>
        public bool Click(string what)
        {
            foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
            {
                if (!ScreenText.IsShown(go) || !Names(go, what)) continue;
                var button = go.GetComponentInParent<Button>();
                if (button == null && go.GetComponentInParent<IPointerClickHandler>() == null)
                    button = go.GetComponentInChildren<Button>() ?? ButtonBeside(go.transform);
                if (button != null && button.isActiveAndEnabled)
                {
                    if (!button.IsInteractable()) continue;
                    button.onClick.Invoke();
                    return true;
                }
                var clickable = go.GetComponentInParent<IPointerClickHandler>();
                if (clickable != null)
                {
                    clickable.OnPointerClick(Pointer());
                    return true;
                }
            }
            GUI.Click(what);
            Engine.DrawGUI();
            return true;
        }

        /// <summary>The button of the nearest part that holds a label beside its button.</summary>
        private static Button ButtonBeside(Transform label)
        {
            for (var parent = label.parent; parent != null; parent = parent.parent)
                foreach (Transform child in parent)
                    if (child.gameObject.activeInHierarchy && child.GetComponent<Button>() is Button button) return button;
            return null;
        }

        private static bool Names(GameObject go, string what)
        {
            if (string.Equals(go.name, what, StringComparison.OrdinalIgnoreCase)) return true;
            var text = go.GetComponent<Text>();
            if (text != null && string.Equals(ScreenText.Plain(text.text)?.Trim(), what, StringComparison.OrdinalIgnoreCase)) return true;
            var tmp = go.GetComponent<TMP_Text>();
            return tmp != null && string.Equals(tmp.text?.Trim(), what, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Drags the shown slider (named, or in the object named) to the value.</summary>
        public bool Slide(string argument)
        {
            var space = argument.LastIndexOf(' ');
            if (space < 0) return false;
            var name = argument.Substring(0, space);
            var value = float.Parse(argument.Substring(space + 1), CultureInfo.InvariantCulture);
            foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
            {
                var slider = go.GetComponentInChildren<Slider>();
                if (slider == null || !ScreenText.IsShown(slider.gameObject) || !string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase)) continue;
                slider.value = value;
                return true;
            }
            return false;
        }

        /// <summary>Types into the focused input field (or the only one shown) and submits.</summary>
        public void Type(string text)
        {
            var fields = UnityEngine.Object.FindObjectsOfType<TMP_InputField>().Where(f => f.isActiveAndEnabled).ToList();
            var field = fields.FirstOrDefault(f => f.isFocused) ?? fields.FirstOrDefault();
            if (field == null)
            {
                Session.Out.WriteLine("(no input field)");
                return;
            }
            if (!field.isFocused) field.OnPointerClick(Pointer());
            field.text = text;
            Input.PressKey(KeyCode.Return);
        }
    }
}
