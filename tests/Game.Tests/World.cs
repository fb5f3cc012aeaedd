using System;
using System.IO;
using System.Linq;
using System.Reflection;
using NotSoDead.Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NotSoDead.Tests
{
    /// <summary>Starts the game as the player does, each test on its own data folder.</summary>
    public static class World
    {
        public static string DataPath { get; private set; }

        /// <summary>A first start: an empty data folder (no scene: the game's code is called directly).</summary>
        public static void Fresh(string scene = "Splash")
        {
            DataPath = Path.Combine(Path.GetTempPath(), "notsodead-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Restart(scene);
        }

        /// <summary>A new start of the program on the same data folder: nothing of the last run is kept in memory.</summary>
        public static void Restart(string scene = "Splash")
        {
            EngineDriver.ResetWorld();
            foreach (Type type in typeof(Entity).Assembly.GetTypes())
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly && !f.FieldType.IsValueType && !type.ContainsGenericParameters) f.SetValue(null, null);
            Scenes.Register();
            if (scene != null) EngineDriver.LoadScene(scene);
        }

        /// <summary>Typed commands, as in the player.</summary>
        public static void Do(params string[] commands)
        {
            foreach (string command in commands) NotSoDead.Player.Program.Run(command);
        }

        public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
    }
}
