/*
 * Runs the game without a screen, driven by text lines on standard input. Main registers the scene
 * builders and loads the first scene. It then passes each non-blank, non-comment line to Run until
 * input ends, "quit" is read or the engine asks to quit. Run snapshots the visible texts, performs
 * one input followed by a frame, then prints a scene change and only the texts that are new or
 * changed; Find turns names into active objects and throws when none matches. Show prints the full
 * state: every visible text, the greyed-out controls and each entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace NotSoDead.Player
{
    /// <summary>
    /// The start: does Unity's part (the scenes and the frame loop) and reads typed commands, one a line:
    /// wait S | tap | key NAME | click NAME | drag NAME TARGET | mouse NAME | hover NAME | set NAME VALUE | show | quit
    /// (NAME#2: the second object of that name). The first argument names the scene to start in (default Splash).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The names that LoadScene is called with are the ones registered here, so
            // registration comes first.
            Scenes.Register();
            EngineDriver.LoadScene(args.Length > 0 ? args[0] : "Splash");
            Console.WriteLine("scene: " + EngineDriver.ActiveScene);
            string line;
            // The quit request is checked before each read, so a scene that asks to quit ends the
            // loop without waiting for more input.
            while (!EngineDriver.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with # are skipped without being echoed, so
                // command scripts can carry comments.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                if (line == "quit") break;
                // A failing command, such as an unknown key or object name, prints its message,
                // and the loop goes on with the next line.
                try { Run(line); }
                catch (Exception ex) { Console.WriteLine("error: " + ex.Message); }
            }
            // The exit code is 0 even when commands failed.
            return 0;
        }

        /// <summary>Runs one typed command and prints what it changed on the screen.</summary>
        public static void Run(string line)
        {
            string[] parts = line.Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            string scene = EngineDriver.ActiveScene;
            // Taken before the command so that the comparison at the end shows only what the
            // command changed.
            Dictionary<string, string> before = Texts();
            switch (parts[0])
            {
                // Invariant culture makes "0.5" parse the same way under any system locale.
                case "wait": EngineDriver.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                // Each input is followed by one EngineDriver.Frame before the texts are read
                // again.
                case "tap": EngineDriver.Tap(); EngineDriver.Frame(); break;
                // Enum.Parse takes the KeyCode name as written, case-sensitively, and throws on an
                // unknown name.
                case "key": EngineDriver.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg)); EngineDriver.Frame(); break;
                case "click": EngineDriver.Click(Find(arg)); EngineDriver.Frame(); break;
                case "drag":
                    // Source and target split at the first space, so the source name can't contain
                    // one: "drag Card Slot 2" drags Card onto "Slot 2". With a single name,
                    // names[1] throws and Main prints the error.
                    string[] names = arg.Split(' ', 2);
                    EngineDriver.Drag(Find(names[0]), Find(names[1].Trim())); EngineDriver.Frame(); break;
                case "mouse": EngineDriver.Mouse(Find(arg)); EngineDriver.Frame(); break;
                case "hover": EngineDriver.Hover(Find(arg)); EngineDriver.Frame(); break;
                case "set":
                    // The value comes after the last space, so the object name may contain spaces:
                    // "set Music Volume 0.5" sets "Music Volume" to 0.5. With no space,
                    // LastIndexOf gives -1 and Substring throws.
                    int space = arg.LastIndexOf(' ');
                    SetValue(Find(arg.Substring(0, space)), arg.Substring(space + 1)); EngineDriver.Frame(); break;
                // show and unknown commands return before the change report.
                case "show": Show(); return;
                default: Console.WriteLine("unknown command: " + parts[0]); return;
            }
            if (EngineDriver.ActiveScene != scene) Console.WriteLine("scene: " + EngineDriver.ActiveScene);
            // Texts that disappeared are not reported; only keys that are new or whose text
            // differs are printed.
            foreach (var kv in Texts())
                if (!before.TryGetValue(kv.Key, out string old) || old != kv.Value) Console.WriteLine("  " + kv.Key + ": " + kv.Value);
        }

        static GameObject Find(string name)
        {
            GameObject go = EngineDriver.FindActive(name);
            // Main catches this and prints "error: no active object named ...".
            if (go == null) throw new ArgumentException("no active object named " + name);
            return go;
        }

        /// <summary>A user drags a slider to the value, or picks the dropdown's entry of that index.</summary>
        static void SetValue(GameObject go, string value)
        {
            // A slider wins when the object has both. Otherwise the object needs a Dropdown, whose
            // value is parsed as an integer index in the current culture.
            Slider slider = go.GetComponent<Slider>();
            if (slider != null) slider.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            else go.GetComponent<Dropdown>().value = int.Parse(value);
        }

        /// <summary>The active texts shown, by object path; a path that repeats gets "#k" on its k-th object, in hierarchy order.</summary>
        static Dictionary<string, string> Texts()
        {
            GameObject[] shown = EngineDriver.Hierarchy().Where(go => go.activeInHierarchy).ToArray();
            // Only paths shared by several active objects get a counter, starting at 0; the
            // pre-increment below makes the first one #1.
            var counts = shown.GroupBy(EngineDriver.PathOf).Where(g => g.Count() > 1).ToDictionary(g => g.Key, g => 0);
            var texts = new Dictionary<string, string>();
            foreach (GameObject go in shown)
            {
                string path = EngineDriver.PathOf(go);
                // Example: two active objects at Canvas/Slot/Text become Canvas/Slot/Text#1 and
                // Canvas/Slot/Text#2 in hierarchy order, while a unique path keeps no suffix.
                if (counts.ContainsKey(path)) path += "#" + ++counts[path];
                foreach (Text t in go.GetComponents<Text>())
                    if (t.isActiveAndEnabled && t.text.Length > 0) texts[path] = t.text;
            }
            return texts;
        }

        static void Show()
        {
            Console.WriteLine("scene: " + EngineDriver.ActiveScene);
            foreach (var kv in Texts()) Console.WriteLine("  " + kv.Key + ": " + kv.Value);
            // Greyed out means active with a Selectable whose interactable is false; only the
            // first Selectable of each object is checked.
            var greyed = EngineDriver.Hierarchy().Where(o => o.activeInHierarchy && o.GetComponent<Selectable>() is Selectable s && !s.interactable);
            if (greyed.Any()) Console.WriteLine("  greyed out: " + string.Join(", ", greyed.Select(o => o.name)));
            // Entities are numbered by object name, not by path, in hierarchy order: the NAME#k
            // form given for commands.
            var repeated = EngineDriver.Hierarchy().Where(o => o.activeInHierarchy).GroupBy(o => o.name).Where(g => g.Count() > 1).ToDictionary(g => g.Key, g => g.ToList());
            Func<GameObject, string> name = o => repeated.TryGetValue(o.name, out var same) ? o.name + "#" + (same.IndexOf(o) + 1) : o.name;
            // Entities print in order of their line number. Cell 0 stands for no floor tile, and
            // the state's name is added only when a state effect is set.
            foreach (Entity e in UnityEngine.Object.FindObjectsOfType<Entity>().OrderBy(e => e.CurrentLineNro))
                Console.WriteLine("  entity " + name(e.gameObject) + " line " + e.CurrentLineNro + " cell " + (e.CurrentFloorTile != null ? e.CurrentFloorTile.TileNumber : 0) + " HP " + e.HP + (e.IsEnemy ? " (human)" : " (zombie)") + (e.StateEffect != null ? " " + e.StateEffect.State.name : ""));
        }
    }
}
