using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Base of tests that run project code on the Unity stand-in: a fresh engine and data folder
    /// per test, with the repository's Resources and StreamingAssets.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataFolder;

        protected EngineTest()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "zalvitix-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Engine.Reset();
            Debug.WriteToConsole = false;
            Engine.Configure(DataFolder, RepoPath("ZALVITIX/Resources"), RepoPath("ZALVITIX/StreamingAssets"));
            // A new run of the player makes its platform interface anew, around the wrapper object
            // of this run (the last run's was destroyed with its engine), and its play-data store.
            typeof(PELRIMEX.Adapter.PlatformInterfaceProvider).GetField("_interface", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(PELRIMEX.PELRIMEXPlayDataStorage).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>A path below the repository root.</summary>
        protected static string RepoPath(string relativePath)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "ZALVITIX.sln")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, relativePath);
        }

        /// <summary>A folder of its own below the test's data folder.</summary>
        protected string TempFolder(string name)
        {
            var path = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
