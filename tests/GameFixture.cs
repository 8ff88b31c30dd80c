// The one boot helper the tests share: a fresh game booted through Host as Unity would start it,
// with its own PlayerPrefs folder and a seeded Random, torn down as the player quits.
using System;
using System.IO;
using ETModel;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameFixture : IDisposable
    {
        protected readonly GameHost host;
        protected readonly string saveDir;

        protected GameFixture() : this(true)
        {
        }

        protected GameFixture(bool boot, string scene = "BootStrap")
        {
            saveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_PATH", saveDir);
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(saveDir, "StreamingAssets"));
            Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
            Engine.Reset();
            // A new process: the game's static flags start as they are written.
            Scene_Prefab.IsLoaded = false;
            StartGamePanel.isFirstClick = true;
            UnityEngine.Random.InitState(1);
            if (boot)
            {
                host = GameHost.Boot(scene);
                Run("wait 3s");
            }
        }

        /// <summary>Runs Host input lines, as typed at its prompt.</summary>
        protected void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                host.Execute(line);
            }
        }

        protected static T Entity<T>() where T : EtEntity => Game.UnitComponent.GetEntity<T>();

        public virtual void Dispose()
        {
            host?.Quit();
            Engine.Reset();
            try { Directory.Delete(saveDir, true); } catch (IOException) { }
        }
    }
}
