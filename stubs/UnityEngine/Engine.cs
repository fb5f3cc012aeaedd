// Stand-in for the Unity engine: the frame loop, life cycle, coroutines, Invoke/SendMessage, destruction
// and scene switching. Engine is internal; EngineDriver is the host side (player and tests) and is never
// called by the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal Func<bool> waitUntil;
        internal int phase; // 0 update, 1 fixed, 2 end of frame
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> startQueue = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Action> updaters = new List<Action>();
        internal static readonly List<Action> resetters = new List<Action>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<string> errors = new List<string>();
        internal static string activeScene = "";
        internal static (string name, AsyncOperation op)? pendingScene;
        internal static int LoadingAsset;
        static int deferDepth;
        static readonly List<Component> deferred = new List<Component>();
        internal static float fixedAccumulator;
        internal static bool quitRequested;

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed).ToArray(); }
        internal static void Register(GameObject go) { objects.Add(go); }

        // ---- life cycle ----
        internal static void Defer(Action build)
        {
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            if (deferDepth == 0)
            {
                var list = deferred.ToArray();
                deferred.Clear();
                foreach (Component c in list) if (!c.destroyed && c.gameObject.hierarchyActive) Activate(c);
            }
        }

        internal static void RefreshActive(GameObject go)
        {
            Transform p = go.transform.parent;
            bool parentActive = p == null || p.gameObject.hierarchyActive;
            var changed = new List<(GameObject, bool)>();
            SetActiveFlags(go, parentActive, changed);
            foreach (var (g, active) in changed)
                foreach (Component c in g.components.ToArray())
                    if (!c.destroyed && g.hierarchyActive == active) { if (active) Activate(c); else Deactivate(c); }
        }

        static void SetActiveFlags(GameObject go, bool parentActive, List<(GameObject, bool)> changed)
        {
            bool active = parentActive && go.selfActive && !go.isAsset && !go.destroyed;
            if (go.hierarchyActive != active) { go.hierarchyActive = active; changed.Add((go, active)); }
            foreach (Transform child in go.transform.children.ToArray()) SetActiveFlags(child.gameObject, active, changed);
        }

        internal static void ComponentAdded(Component c) { if (c.gameObject.hierarchyActive) Activate(c); }

        static void Activate(Component c)
        {
            if (deferDepth > 0) { if (!deferred.Exists(x => ReferenceEquals(x, c))) deferred.Add(c); return; }
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) CallMethod(c, "Awake");
            }
            if (c is Behaviour b && b.isEnabled && !b.enabledCalled && !b.destroyed && b.gameObject.hierarchyActive)
            {
                b.enabledCalled = true;
                if (c is MonoBehaviour) CallMethod(c, "OnEnable");
                if (!b.started && !startQueue.Exists(x => ReferenceEquals(x, b))) startQueue.Add(b);
            }
        }

        static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.enabledCalled)
            {
                b.enabledCalled = false;
                if (c is MonoBehaviour) CallMethod(c, "OnDisable");
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.hierarchyActive) return;
            if (b.isEnabled) Activate(b);
            else if (b.enabledCalled) { b.enabledCalled = false; if (b is MonoBehaviour) CallMethod(b, "OnDisable"); }
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                         .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls the method by name (private too); an IEnumerator result runs as a coroutine.</summary>
        internal static bool CallMethod(Component c, string name, object arg = null)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { arg ?? DefaultOf(m.GetParameters()[0].ParameterType) };
                object result = m.Invoke(c, args);
                if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException ?? ex); }
            return true;
        }

        /// <summary>Calls the method on every script of the object; false when none has it.</summary>
        internal static bool SendToScripts(GameObject go, string name)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && CallMethod(c, name)) received = true;
            return received;
        }

        static object DefaultOf(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

        internal static void LogException(Exception ex)
        {
            string text = ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace;
            errors.Add(text);
            Console.WriteLine(text);
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.hierarchyActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)mb).ToArray()) { co.done = true; coroutines.Remove(co); }
        }

        static void Advance(Coroutine co)
        {
            co.waitUntil = null; co.phase = 0;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { LogException(ex); moved = false; co.stack.Clear(); }
                if (!moved)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
                    continue;
                }
                object y = top.Current;
                int frame = Time.frameCount;
                switch (y)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case Coroutine other: co.waitUntil = () => other.done; return;
                    case WaitForSeconds w: { float due = Time.time + w.m_Seconds; co.waitUntil = () => Time.time >= due; return; }
                    case WaitForSecondsRealtime w: { float due = Time.realtimeSinceStartup + w.waitTime; co.waitUntil = () => Time.realtimeSinceStartup >= due; return; }
                    case WaitForFixedUpdate _: co.phase = 1; co.waitUntil = () => true; return;
                    case WaitForEndOfFrame _: co.phase = 2; co.waitUntil = () => true; return;
                    case AsyncOperation op: co.waitUntil = () => op.isDone; return;
                    default: co.waitUntil = () => Time.frameCount > frame; return;
                }
            }
        }

        static void RunCoroutines(int phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.phase != phase) continue;
                if (co.owner == null || !co.owner.gameObject.hierarchyActive) { co.done = true; coroutines.Remove(co); continue; }
                if (co.waitUntil == null || co.waitUntil()) Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time) { invokes.Add((mb, method, Time.time + time)); }
        internal static void CancelInvokes(MonoBehaviour mb) { invokes.RemoveAll(i => ReferenceEquals(i.mb, mb)); }

        // ---- destruction ----
        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            destroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            // A Transform passed here destroys its whole game object, while Unity refuses to
            // destroy a Transform component, logs an error and leaves the object in place.
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Component c && !(c is Transform))
            {
                Deactivate(c);
                if (c.awoken && c is MonoBehaviour) CallMethod(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (obj is Transform tr) DestroyGameObject(tr.gameObject);
            else obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            if (go.hierarchyActive)
            {
                go.selfActive = false;
                RefreshActive(go);
            }
            foreach (Transform child in go.transform.children.ToArray()) DestroyGameObject(child.gameObject);
            foreach (Component c in go.components.ToArray())
                if (c.awoken && c is MonoBehaviour && !c.destroyed) CallMethod(c, "OnDestroy");
            foreach (Component c in go.components) c.destroyed = true;
            if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- scenes ----
        internal static void SwitchScene(string name)
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.persistent).ToArray()) DestroyGameObject(go);
            activeScene = name;
            Defer(sceneBuilders[name]);
        }

        // ---- the frame ----
        internal static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                ForEachBehaviour("FixedUpdate");
                RunCoroutines(1);
            }
            Time.deltaTime = frameDelta;
            Time.time += frameDelta;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            RunStarts();
            ForEachBehaviour("Update");
            RunCoroutines(0);
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToArray())
            {
                invokes.Remove(inv);
                if (inv.mb != null) CallMethod(inv.mb, inv.method);
            }
            foreach (Action u in updaters.ToArray()) u();
            Animator.TickAll();
            ForEachBehaviour("LateUpdate");
            RunCoroutines(2);
            foreach (var d in destroyQueue.Where(d => d.due <= Time.time).ToArray()) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
            if (pendingScene.HasValue)
            {
                var (name, op) = pendingScene.Value;
                if (op == null || op.allowSceneActivation && op.m_Progress >= 0.9f)
                {
                    pendingScene = null;
                    SwitchScene(name);
                    if (op != null) { op.m_Progress = 1f; op.isDone = true; }
                }
                else if (op.m_Progress < 0.9f) op.m_Progress = 0.9f;
            }
        }

        /// <summary>As in Unity, a component destroyed in the frame that made it never starts.</summary>
        static bool DestroyDue(Component c)
        {
            return destroyQueue.Exists(d => d.due <= Time.time && (ReferenceEquals(d.obj, c) || ReferenceEquals(d.obj, c.gameObject)));
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var list = startQueue.ToArray();
                startQueue.Clear();
                foreach (Component c in list)
                {
                    var b = (Behaviour)c;
                    if (b.destroyed || b.started || DestroyDue(b)) continue;
                    if (!b.isActiveAndEnabled) continue;
                    b.started = true;
                    if (b is MonoBehaviour) CallMethod(b, "Start");
                }
            }
        }

        static void ForEachBehaviour(string message)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.hierarchyActive || go.destroyed) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.isEnabled && mb.started && !mb.destroyed && go.hierarchyActive && FindMethod(c.GetType(), message) != null)
                        CallMethod(c, message);
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); startQueue.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); updaters.Clear();
            deferred.Clear(); errors.Clear(); pendingScene = null; activeScene = ""; fixedAccumulator = 0f; quitRequested = false;
            foreach (Action r in resetters) r();
            Time.Reset();
            Input.EndFrame();
            Resources.Unload();
            PlayerPrefs.Reload();
        }
    }

    /// <summary>The host side of the engine stand-in: the player and the tests drive the game through it.</summary>
    public static class EngineDriver
    {
        public const float FrameTime = 1f / 60f;
        public static void RegisterScene(string name, Action builder) { Engine.sceneBuilders[name] = builder; }
        public static void LoadScene(string name) { Engine.SwitchScene(name); }
        public static string ActiveScene { get { return Engine.activeScene; } }
        public static void Frame() { Engine.Frame(FrameTime); }
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !Engine.quitRequested; i++) Engine.Frame(FrameTime);
        }
        /// <summary>Forgets every object, timer, asset and preference read so far (tests).</summary>
        public static void ResetWorld() { Engine.Reset(); }
        public static bool QuitRequested { get { return Engine.quitRequested; } }
        public static IReadOnlyList<string> Errors { get { return Engine.errors; } }
        public static IEnumerable<GameObject> Objects { get { return Engine.SceneObjects(); } }
        public static void PressKey(KeyCode key) { Input.Queue(key); }
        public static void Tap() { Input.QueueTap(); }
        public static void SetMouse(Vector3 screen) { Input.mousePositionValue = screen; }
        /// <summary>
        /// An active object by name (the last made first), or by path "Parent/Child"; "NAME#2" is the second such
        /// object in hierarchy order.
        /// </summary>
        public static GameObject FindActive(string name)
        {
            Func<GameObject, string, bool> named = (o, n) => o.activeInHierarchy && (o.name == n || PathOf(o).EndsWith("/" + n));
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int k))
                return Hierarchy().Where(o => named(o, name.Substring(0, hash))).Skip(k - 1).FirstOrDefault();
            return Engine.SceneObjects().Reverse().FirstOrDefault(o => named(o, name));
        }
        /// <summary>The scene's objects in hierarchy order: roots as made, each followed by its children in sibling order.</summary>
        public static IEnumerable<GameObject> Hierarchy()
        {
            Func<Transform, IEnumerable<GameObject>> walk = null;
            walk = t => new[] { t.gameObject }.Concat(t.children.ToArray().SelectMany(walk));
            return Engine.SceneObjects().Where(o => o.transform.parent == null).SelectMany(o => walk(o.transform)).ToArray();
        }
        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }
        public static void Click(GameObject target) { EventSystems.EventSystem.Click(target); }
        public static void Drag(GameObject source, GameObject target) { EventSystems.EventSystem.Drag(source, target); }
        public static void Mouse(GameObject target) { EventSystems.EventSystem.MouseOn(target); }
        /// <summary>A blank placeholder sprite, for what a scene file references as art.</summary>
        public static Sprite Placeholder(string name) { return Sprite.Placeholder(name); }
        public static void Hover(GameObject target) { EventSystems.EventSystem.Hover(target); }
    }
}

