// Stand-in for the Unity engine's rendering, animation, audio, camera and 2D physics components: they keep
// their values and nothing is drawn or played. Gizmos and ScreenCapture do nothing (editor drawing, renderer).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, animation events come from the events list rather than clips, and cameras,
    /// colliders and raycasts use axis-aligned maths without rotation.
    /// </summary>
    public class Sprite : Object
    {
        /// <summary>A blank placeholder sprite of that name (the game's art is not here).</summary>
        internal static Sprite Placeholder(string name) { var s = new Sprite(); s.name = name; return s; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { if (source != null) { name = source.name; foreach (var kv in source.values) values[kv.Key] = kv.Value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) { return values.TryGetValue(name, out object v) ? (Color)v : Color.white; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return values.TryGetValue(name, out object v) ? (float)v : 0f; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingLayerID;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class LineRenderer : Renderer { }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    /// <summary>
    /// One animation event of a clip: after <c>time</c> seconds of the trigger's or state's clip, <c>function</c> is sent.
    /// With <c>parameter</c> the clip is the one that integer parameter picks: it plays when the parameter equals <c>value</c>
    /// as the trigger fires. With <c>loop</c> (the clip's length) the clip loops, sending the event each cycle while its
    /// state lasts: the default state ("Entry") always, a bool's state while the bool is true.
    /// </summary>
    [Serializable]
    public class AnimatorEvent
    {
        public string trigger = "Entry";
        public float time;
        public string function;
        public string parameter;
        public int value;
        public float loop;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        /// <summary>The clips' function calls: trigger or state name ("Entry" = the default state) -> time, function.</summary>
        public List<AnimatorEvent> events = new List<AnimatorEvent>();
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] readonly List<(float left, AnimatorEvent e)> pending = new List<(float, AnimatorEvent)>();
        [NonSerialized] bool entered;
        [NonSerialized] int stateHash;

        /// <summary>
        /// Gives string.GetHashCode, so the numbers differ from Unity's StringToHash and a hash
        /// copied from Unity will not match.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }
        void Schedule(string key, bool loops = true)
        {
            foreach (AnimatorEvent e in events.Where(e => e.trigger == key && (e.loop <= 0f || loops)))
                if (string.IsNullOrEmpty(e.parameter) || GetInteger(e.parameter) == e.value) pending.Add((e.time, e));
        }
        bool Lasts(AnimatorEvent e) { return e.trigger == "Entry" || GetBool(e.trigger); }
        public void SetTrigger(string name) { parameters[name] = true; Schedule(name); }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            parameters[name] = value;
            if (value) Schedule(name, !was);
            else pending.RemoveAll(p => p.e.loop > 0f && p.e.trigger == name);
        }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void Play(string stateName) { stateHash = StringToHash(stateName); pending.Clear(); Schedule(stateName); }
        /// <summary>
        /// The layer and normalizedTime arguments are ignored here, unlike Unity; every pending
        /// event is dropped and the state's events restart from their full times.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            stateHash = stateNameHash;
            pending.Clear();
            foreach (string key in events.Select(e => e.trigger).Distinct().Where(k => StringToHash(k) == stateNameHash).ToList()) Schedule(key);
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { fullPathHash = stateHash }; }

        internal static void TickAll()
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Animator a in go.components.OfType<Animator>().ToArray()) if (a.enabled && !a.destroyed) a.Tick();
            }
        }

        void Tick()
        {
            if (!entered) { entered = true; stateHash = StringToHash("Entry"); Schedule("Entry"); }
            for (int i = 0; i < pending.Count; i++)
            {
                var (left, e) = pending[i];
                left -= Time.deltaTime * speed;
                if (left > 0f) { pending[i] = (left, e); continue; }
                if (e.loop > 0f && Lasts(e)) pending[i] = (left + e.loop, e);
                else pending.RemoveAt(i--);
                if (!Engine.SendToScripts(gameObject, e.function)) Debug.LogError("AnimationEvent '" + e.function + "' has no receiver!");
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool loop = true;
        public float time;
        public bool playOnAwake = true;
        [NonSerialized] bool playing;
        public bool isPlaying { get { return playing; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { playing = true; time = 0f; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { playing = false; }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        [NonSerialized] public bool isPlaying;
        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public static Camera main
        {
            get
            {
                // Falls back to any enabled camera when none is tagged MainCamera; Unity's
                // Camera.main gives null then.
                var cams = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return cams.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? cams.FirstOrDefault();
            }
        }
        /// <summary>Fixed orthographic mapping: the screen's centre is the camera's position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ScreenToWorld(position, transform.position, orthographicSize); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return WorldToScreen(position, transform.position, orthographicSize); }
        /// <summary>Through the main camera, or a default one at the origin when the scene has none.</summary>
        internal static Vector3 ToWorld(Vector3 screen) { Camera cam = main; return cam != null ? cam.ScreenToWorldPoint(screen) : ScreenToWorld(screen, Vector3.zero, 5f); }
        internal static Vector3 ToScreen(Vector3 world) { Camera cam = main; return cam != null ? cam.WorldToScreenPoint(world) : WorldToScreen(world, Vector3.zero, 5f); }
        /// <summary>
        /// The input z is passed through, and the camera's rotation and orthographic flag are
        /// ignored; Unity uses z as the distance in front of the camera and applies its rotation.
        /// </summary>
        static Vector3 ScreenToWorld(Vector3 p, Vector3 centre, float size)
        {
            float unit = size * 2f / Screen.height;
            return new Vector3(centre.x + (p.x - Screen.width / 2f) * unit, centre.y + (p.y - Screen.height / 2f) * unit, p.z);
        }
        static Vector3 WorldToScreen(Vector3 p, Vector3 centre, float size)
        {
            float unit = size * 2f / Screen.height;
            return new Vector3((p.x - centre.x) / unit + Screen.width / 2f, (p.y - centre.y) / unit + Screen.height / 2f, 0f);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public bool overrideSorting;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam != null ? cam.ScreenToWorldPoint(screenPoint) : Camera.ToWorld(screenPoint);
            worldPoint.z = rect != null ? rect.position.z : 0f;
            // Always true here; Unity returns false when the screen ray misses the rectangle's
            // plane.
            return true;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Vector2 LocalSize { get { return Vector2.one; } }
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 size = LocalSize;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
        public bool OverlapPoint(Vector2 point) { return bounds.Contains(point); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalSize { get { return size; } }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// Adds the force straight to velocity at once, unlike Unity, which divides by mass and
        /// applies it over the physics step.
        /// </summary>
        public void AddForce(Vector2 force) { velocity += force; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics2D
    {
        /// <summary>
        /// A mask of -1 takes every layer, whereas Unity's default skips the Ignore Raycast layer;
        /// the hits carry only the collider, with no point, normal or distance.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, float.PositiveInfinity, -1); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<(float, Collider2D)>();
            foreach (Collider2D col in Object.FindObjectsOfType<Collider2D>())
            {
                if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
                if (Enter(col.bounds, origin, direction, distance, out float at)) hits.Add((at, col));
            }
            return hits.OrderBy(h => h.Item1).Select(h => new RaycastHit2D { collider = h.Item2 }).ToArray();
        }

        static bool Enter(Bounds b, Vector2 o, Vector2 d, float distance, out float at)
        {
            at = 0f;
            float tMin = 0f, tMax = distance;
            Vector3 mn = b.min, mx = b.max;
            float[] os = { o.x, o.y }, ds = { d.x, d.y }, mins = { mn.x, mn.y }, maxs = { mx.x, mx.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f) { if (os[i] < mins[i] || os[i] > maxs[i]) return false; continue; }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                tMin = Math.Max(tMin, t1); tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            at = tMin;
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) { }
    }
}
