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
            // Each call gets a new folder, so no test reads another's saves. The "N" format gives
            // 32 hex digits with no dashes.
            DataPath = Path.Combine(Path.GetTempPath(), "notsodead-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            // This is set before Restart, so the scene it loads already sees the new folder.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Restart(scene);
        }

        /// <summary>A new start of the program on the same data folder: nothing of the last run is kept in memory.</summary>
        public static void Restart(string scene = "Splash")
        {
            EngineDriver.ResetWorld();
            // This clears every static reference field of the game assembly that is neither const
            // nor readonly, so singletons start over. Value-type statics keep their values. Open
            // generic types are skipped because their fields cannot be set.
            foreach (Type type in typeof(Entity).Assembly.GetTypes())
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly && !f.FieldType.IsValueType && !type.ContainsGenericParameters) f.SetValue(null, null);
            // This runs after the loop, so nothing it sets is wiped.
            Scenes.Register();
            // With a null scene, nothing is loaded and tests call the game's code directly.
            if (scene != null) EngineDriver.LoadScene(scene);
        }

        /// <summary>Typed commands, as in the player.</summary>
        public static void Do(params string[] commands)
        {
            foreach (string command in commands) NotSoDead.Player.Program.Run(command);
        }

        public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        /// <summary>A second start in the level: a first run on a new data folder, then the Game scene with the level chosen.</summary>
        public static void StartLevel(string level)
        {
            Fresh();
            // The first run goes through the splash before the level is chosen.
            Do("wait 4", "tap", "wait 1");
            PlayerPrefs.SetString("LevelSelected", level);
            Restart("Game");
            Do("wait 1");
        }

        /// <summary>The level started with these units sent ("Zombie", "Runner", ...; none where its units are fixed) and the objectives hidden.</summary>
        public static void Play(string level, params string[] units)
        {
            StartLevel(level);
            // Each unit becomes a "click UnitX" command. "click Go" is added only when units are
            // given, so fixed-unit levels just hide the objectives.
            Do(units.Select(u => "click Unit" + u).Concat(units.Length > 0 ? new[] { "click Go" } : new string[0]).ToArray());
            Do("click HideObjectives");
        }

        /// <summary>Waits in steps of a tenth of a second until the condition holds (at most the given seconds).</summary>
        public static void Until(Func<bool> condition, float seconds)
        {
            // The condition is checked again after the loop, so one that holds at the last step
            // still passes. Float steps can add one extra wait.
            for (float t = 0; t < seconds && !condition(); t += 0.1f) Do("wait 0.1");
            Assert.True(condition());
        }

        /// <summary>
        /// GameObject.Find sees only active objects. A missing name throws here rather than
        /// returning null.
        /// </summary>
        public static Entity Named(string name) { return GameObject.Find(name).GetComponent<Entity>(); }
        /// <summary>
        /// First throws when no human stands on that line and cell.
        /// </summary>
        public static Entity Human(int line, int cell) { return Entity.findAllHumans().First(h => h.CurrentLineNro == line && h.CurrentFloorTile.TileNumber == cell); }
        public static bool Shown(string name) { return EngineDriver.FindActive(name) != null; }
        /// <summary>
        /// This is null when the object is not shown.
        /// </summary>
        public static string Text(string name) { return EngineDriver.FindActive(name)?.GetComponent<UnityEngine.UI.Text>().text; }
        public static string Say(string key) { return LanguageManager.Instance.GetLang().getString(key); }
        public static EntityData Unit(string name) { return Resources.Load<EntityData>("Units/" + name); }
        public static int Amount(string resource) { return ResourcesInventory.getResourcesInventory().getResourceAmount(Resources.Load<Resource>("GameResources/" + resource)); }
    }
}
