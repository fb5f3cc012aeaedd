using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace NotSoDead.Player
{
    /// <summary>
    /// The start: does Unity's part (the scenes and the frame loop) and reads typed commands, one a line:
    /// wait S | tap | key NAME | click NAME | drag NAME TARGET | mouse NAME | show | quit
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Register();
            EngineDriver.LoadScene("Splash");
            Console.WriteLine("scene: " + EngineDriver.ActiveScene);
            string line;
            while (!EngineDriver.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                if (line == "quit") break;
                try { Run(line); }
                catch (Exception ex) { Console.WriteLine("error: " + ex.Message); }
            }
            return 0;
        }

        /// <summary>Runs one typed command and prints what it changed on the screen.</summary>
        public static void Run(string line)
        {
            string[] parts = line.Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            string scene = EngineDriver.ActiveScene;
            Dictionary<string, string> before = Texts();
            switch (parts[0])
            {
                case "wait": EngineDriver.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "tap": EngineDriver.Tap(); EngineDriver.Frame(); break;
                case "key": EngineDriver.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg)); EngineDriver.Frame(); break;
                case "click": EngineDriver.Click(Find(arg)); EngineDriver.Frame(); break;
                case "drag":
                    string[] names = arg.Split(' ', 2);
                    EngineDriver.Drag(Find(names[0]), Find(names[1].Trim())); EngineDriver.Frame(); break;
                case "mouse": EngineDriver.Mouse(Find(arg)); EngineDriver.Frame(); break;
                case "show": Show(); return;
                default: Console.WriteLine("unknown command: " + parts[0]); return;
            }
            if (EngineDriver.ActiveScene != scene) Console.WriteLine("scene: " + EngineDriver.ActiveScene);
            foreach (var kv in Texts())
                if (!before.TryGetValue(kv.Key, out string old) || old != kv.Value) Console.WriteLine("  " + kv.Key + ": " + kv.Value);
        }

        static GameObject Find(string name)
        {
            GameObject go = EngineDriver.FindActive(name);
            if (go == null) throw new ArgumentException("no active object named " + name);
            return go;
        }

        /// <summary>The active texts shown, by object path.</summary>
        static Dictionary<string, string> Texts()
        {
            var texts = new Dictionary<string, string>();
            foreach (GameObject go in EngineDriver.Objects)
                foreach (Text t in go.GetComponents<Text>())
                    if (t.isActiveAndEnabled && t.text.Length > 0) texts[EngineDriver.PathOf(go)] = t.text;
            return texts;
        }

        static void Show()
        {
            Console.WriteLine("scene: " + EngineDriver.ActiveScene);
            foreach (var kv in Texts()) Console.WriteLine("  " + kv.Key + ": " + kv.Value);
            foreach (Entity e in UnityEngine.Object.FindObjectsOfType<Entity>().OrderBy(e => e.CurrentLineNro))
                Console.WriteLine("  entity " + e.name + " line " + e.CurrentLineNro + " cell " + (e.CurrentFloorTile != null ? e.CurrentFloorTile.TileNumber : 0) + " HP " + e.HP + (e.IsEnemy ? " (human)" : " (zombie)"));
        }
    }
}
