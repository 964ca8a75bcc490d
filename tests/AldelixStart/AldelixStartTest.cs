using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ALDELIX;
using Host;
using Newtonsoft.Json;
using UnityEngine;

namespace Tests.AldelixStart
{
    /// <summary>
    /// The chat-story game started the way the host starts it: the client, then StartALDELIX from
    /// the native app with the example native block; the user's commands; what the screen shows.
    /// </summary>
    public abstract class AldelixStartTest : EngineTest
    {
        /// <summary>The chapter catalogue as the game ships it (the player's data shares its objects).</summary>
        private static readonly string Catalogue = JsonConvert.SerializeObject(ChaptersList.listChapters);

        protected readonly Session Session;

        protected AldelixStartTest()
        {
            // A new run of the game: its plain singletons and the catalogue are as at launch.
            foreach (var type in new[] { typeof(Singleton<EventDispatcher>), typeof(Singleton<AssetBundleTool>) })
                type.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var catalogue = JsonConvert.DeserializeObject<List<Chapter>>(Catalogue);
            ChaptersList.listChapters.Clear();
            ChaptersList.listChapters.AddRange(catalogue);
            Session = new Session(DataFolder);
        }

        protected List<string> Start()
        {
            AldelixScenes.Start(Session, RepoPath("host/example/aldelix/native-block.json"));
            return ScreenText.Lines();
        }

        /// <summary>Runs the commands; the screen after the last.</summary>
        protected List<string> Run(params string[] commands)
        {
            foreach (var command in commands)
                Session.Command(command);
            return ScreenText.Lines();
        }

        /// <summary>The player's archive file, as the game keeps it.</summary>
        protected string ArchiveFile(string name)
        {
            return Path.Combine(Application.persistentDataPath, "ALDELIX", "123", name);
        }

        /// <summary>Commands that read the sample story from its start to the end of the phone call.</summary>
        protected static readonly string[] ReadToTheCallsEnd =
        {
            "click Start", "wait 3", "tap", "tap", "tap", "click 当然会去", "tap", "tap", "tap", "click 马上到", "tap", "wait 1",
            "click New mail", "click UIFungusMail", "click New mail", "click UIFungusMail",
            "click Answer", "click Go on", "click Go on", "click Go on", "click Go on", "click Hang up",
        };

        public override void Dispose()
        {
            Fungus.Block.CommandStarting = null;
            Fungus.SayDialog.AutoPlay = null;
            Fungus.SaveManager.GameSceneLoader = null;
            // The game turns Unity's logging down when it starts.
            Debug.unityLogger.logEnabled = true;
            Debug.unityLogger.filterLogType = LogType.Log;
            base.Dispose();
        }
    }
}
