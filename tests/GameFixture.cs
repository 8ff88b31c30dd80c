// The one boot helper the tests share: a fresh game booted through Host as Unity would start it,
// with its own PlayerPrefs folder and a seeded Random, torn down as the player quits.
using System;
using System.IO;
using System.Threading;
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

        /// <summary>The log written while booting, kept by the constructor below.</summary>
        protected readonly string bootLog;

        /// <summary>Boots once beforeBoot has run (to set the system language, point at other assets, ...),
        /// keeping what the boot logs in bootLog.</summary>
        protected GameFixture(Action beforeBoot, string scene = "BootStrap") : this(false)
        {
            beforeBoot();
            using (LogCapture log = new LogCapture())
            {
                host = GameHost.Boot(scene);
                Run("wait 3s");
                bootLog = log.ToString();
            }
            host.Out = Console.Out;
        }

        /// <summary>Everything logged (Console.Out) from its creation until disposed; ToString() gives it.</summary>
        protected sealed class LogCapture : IDisposable
        {
            readonly TextWriter previous = Console.Out;
            readonly StringWriter text = new StringWriter();

            public LogCapture() => Console.SetOut(text);

            public override string ToString() => text.ToString();

            public void Dispose() => Console.SetOut(previous);
        }

        /// <summary>Runs Host input lines, as typed at its prompt.</summary>
        protected void Run(params string[] lines)
        {
            // The frames run under the game's own context, as on Unity's main thread: under xunit's
            // context every pending async void of the game would hold the test from ending.
            SynchronizationContext outer = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            try
            {
                foreach (string line in lines)
                {
                    host.Execute(line);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(outer);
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
