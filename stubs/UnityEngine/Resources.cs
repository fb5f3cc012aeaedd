// Stand-in for the Unity engine's asset side: Resources (assets read from JSON files in the output's
// Resources folder, format in README.md), Unity's serialisation rules and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly stubs = typeof(Object).Assembly;

        static bool OwnAssembly(Type t)
        {
            string n = t.Assembly.GetName().Name;
            return !(n.StartsWith("System") || n == "mscorlib" || n == "netstandard");
        }

        internal static bool IsSerializableType(Type t)
        {
            // IsPrimitive also admits IntPtr and UIntPtr, which Unity does not serialise but which
            // pass here.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Only arrays of arrays are turned away. An array of lists, a list of arrays and a
            // list of lists all pass through the element checks, though Unity serialises no nested
            // container of either kind.
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == stubs && t.IsValueType) return true;
            return OwnAssembly(t) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
                   && t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>The fields Unity serialises (for the stand-in's own components: all their state).</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] result)) return result;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.DeclaringType.Assembly == stubs) { list.Add(f); continue; }
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType)) list.Add(f);
                }
            return cache[type] = list.ToArray();
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Fields);
                if (f != null) return f;
            }
            return null;
        }

        /// <summary>As Unity does for a new object: serialised strings, lists, arrays and plain [Serializable] objects are never null.</summary>
        internal static void FillNulls(object obj, int depth = 0)
        {
            if (obj == null || depth > 7) return;
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (f.DeclaringType.Assembly == stubs) continue;
                Type t = f.FieldType;
                object v = f.GetValue(obj);
                if (v != null)
                {
                    if (!typeof(Object).IsAssignableFrom(t) && !t.IsValueType && t != typeof(string) && !(v is IList)) FillNulls(v, depth + 1);
                    continue;
                }
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType) f.SetValue(obj, Activator.CreateInstance(t));
                else if (!typeof(Object).IsAssignableFrom(t) && !t.IsValueType)
                {
                    object n = New(t); FillNulls(n, depth + 1); f.SetValue(obj, n);
                }
            }
        }

        internal static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Copies a serialised value; references to objects of the copied hierarchy are re-pointed.</summary>
        internal static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
            }
            Type t = value.GetType();
            if (t.IsValueType) return value;
            if (depth > 10) return null;
            if (value is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Copy(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(Copy(item, map, depth + 1));
                return list;
            }
            if (!OwnAssembly(t) || !t.IsDefined(typeof(SerializableAttribute), false)) return value;
            object result = New(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        /// <summary>Copies the serialised fields, with the serialisation callbacks of both sides.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, depth));
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
    }

    internal static class Cloner
    {
        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, Action<Transform> place) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                copy.name = so.name + "(Clone)";
                Serialization.CopyFields(so, copy, null, 0);
                return (T)(Object)copy;
            }
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Engine.Defer(() =>
            {
                var pairs = new List<(Component, Component)>();
                clone = Build(source, map, pairs);
                foreach (var (from, to) in pairs) Serialization.CopyFields(from, to, map, 0);
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                    if (worldPositionStays) { clone.transform.position = source.transform.position; clone.transform.rotation = source.transform.rotation; }
                }
                place?.Invoke(clone.transform);
                Engine.RefreshActive(clone);
            });
            return (T)map[original];
        }

        static GameObject Build(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name);
            go.selfActive = source.selfActive;
            go.tag = source.tag; go.layer = source.layer;
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component copy;
                if (c is Transform)
                {
                    if (c is RectTransform) go.ReplaceTransform(new RectTransform());
                    copy = go.transform;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.gameObject = go;
                    go.components.Add(copy);
                }
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Component copy in go.components.Skip(1)) Engine.ComponentAdded(copy);
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = Build(child.gameObject, map, pairs);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        internal static void Unload() { loaded.Clear(); }

        static string Normalize(string path) { return path.Replace('\\', '/').Trim('/'); }

        public static Object Load(string path)
        {
            path = Normalize(path);
            if (loaded.TryGetValue(path, out Object obj)) return obj;
            // A .json file is read as an object description rather than as text, unlike Unity,
            // where a .json in Resources loads as a TextAsset. Only .xml and .txt become
            // TextAssets here, and files with any other extension are never found. On a name
            // clash, .json wins, then .xml, then .txt.
            foreach (string ext in new[] { ".json", ".xml", ".txt" })
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return LoadFile(path, file);
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return As<T>(Load(path)); }

        static T As<T>(Object obj) where T : Object
        {
            if (obj is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent(typeof(T)) as T;
            return obj as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, Normalize(path));
            // A path that names a file rather than a folder gives an empty array here, whereas
            // Unity returns that asset.
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
                .Select(f => As<T>(Load(f.Substring(0, f.Length - Path.GetExtension(f).Length))))
                .Where(o => o != null).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Only assets cached by Load, the objects and components under loaded prefabs, and the
            // objects Engine.SceneObjects yields with their components are collected. Unity's
            // version returns every object in memory, such as ones made with
            // ScriptableObject.CreateInstance.
            var all = new List<Object>();
            foreach (Object o in loaded.Values.Distinct())
            {
                all.Add(o);
                if (o is GameObject g) all.AddRange(g.GetComponentsInChildren<Component>(true).SelectMany(c => new Object[] { c, c.gameObject }));
            }
            foreach (GameObject g in Engine.SceneObjects()) { all.Add(g); all.AddRange(g.components); }
            return all.OfType<T>().Distinct().ToArray();
        }

        static Object LoadFile(string path, string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (!file.EndsWith(".json"))
            {
                var text = new TextAsset { text = File.ReadAllText(file) };
                text.name = name;
                return loaded[path] = text;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                JsonElement root = doc.RootElement;
                string typeName = root.GetProperty("type").GetString();
                if (typeName == "GameObject") return LoadPrefab(path, name, root);
                Type type = JsonAssets.FindType(typeName);
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                loaded[path] = asset;
                JsonAssets.Fill(asset, root, null);
                return asset;
            }
        }

        static Object LoadPrefab(string path, string name, JsonElement root)
        {
            Engine.LoadingAsset++;
            try
            {
                var fills = new List<(Component, JsonElement)>();
                GameObject go = JsonAssets.BuildObject(root, fills);
                go.name = name;
                go.assetPath = path;
                loaded[path] = go;
                foreach (var (c, json) in fills) JsonAssets.Fill(c, json, go);
                return go;
            }
            finally { Engine.LoadingAsset--; }
        }
    }

    /// <summary>Reads objects and values from the JSON data format of README.md.</summary>
    public static class JsonAssets
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .Where(x => x.FullName == name || x.Name == name && (x.Assembly == typeof(Object).Assembly || x.Assembly.GetName().Name == "Assembly-CSharp"))
                .OrderBy(x => x.FullName == name ? 0 : 1).ThenBy(x => x.Assembly == typeof(Object).Assembly ? 1 : 0).FirstOrDefault();
            if (t == null) throw new InvalidOperationException("Unknown type in data: " + name);
            return types[name] = t;
        }

        internal static GameObject BuildObject(JsonElement json, List<(Component, JsonElement)> fills)
        {
            var go = new GameObject(json.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject");
            if (json.TryGetProperty("active", out JsonElement a)) go.selfActive = a.GetBoolean();
            if (json.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (json.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (json.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement cj in comps.EnumerateArray())
                {
                    Type type = FindType(cj.GetProperty("type").GetString());
                    Component c;
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        if (type == typeof(RectTransform) && !(go.transform is RectTransform)) go.ReplaceTransform(new RectTransform());
                        c = go.transform;
                    }
                    else
                    {
                        c = (Component)Activator.CreateInstance(type, true);
                        c.gameObject = go;
                        go.components.Add(c);
                    }
                    fills.Add((c, cj));
                }
            if (json.TryGetProperty("position", out JsonElement p)) go.transform.localPosition = (Vector3)Convert(p, typeof(Vector3), null);
            if (json.TryGetProperty("scale", out JsonElement s)) go.transform.localScale = (Vector3)Convert(s, typeof(Vector3), null);
            if (json.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement cj in children.EnumerateArray())
                {
                    GameObject child = BuildObject(cj, fills);
                    child.transform.SetParent(go.transform, false);
                }
            return go;
        }

        /// <summary>
        /// Deserialises the object: sets its serialised fields (or, for the engine's own components, properties) from a JSON
        /// object, fills the serialised nulls as Unity does, then calls OnAfterDeserialize. In an asset's or a component's
        /// object "type" names the class, and "@type" the field named type.
        /// </summary>
        public static void Fill(object target, JsonElement json, GameObject root, bool classNamed = true)
        {
            Type type = target.GetType();
            foreach (JsonProperty prop in json.EnumerateObject())
            {
                if (prop.Name == "type" && classNamed) continue;
                string name = classNamed && prop.Name == "@type" ? "type" : prop.Name;
                // FindField takes any instance field of the type or its bases, so data can set a
                // private, readonly, [NonSerialized] or non-serialisable field. The next lines can
                // set a writable property on any type. Unity's deserialisation sets only
                // serialised fields.
                FieldInfo f = Serialization.FindField(type, name);
                if (f != null) { f.SetValue(target, Convert(prop.Value, f.FieldType, root)); continue; }
                PropertyInfo pi = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (pi != null && pi.CanWrite) { pi.SetValue(target, Convert(prop.Value, pi.PropertyType, root)); continue; }
                Debug.LogWarning("Data: no field '" + prop.Name + "' on " + type.Name);
            }
            Serialization.FillNulls(target);
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        public static object Convert(JsonElement e, Type t, GameObject root)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t == typeof(int)) return e.GetInt32();
            if (t == typeof(long)) return e.GetInt64();
            if (t == typeof(float)) return e.GetSingle();
            if (t == typeof(double)) return e.GetDouble();
            if (t == typeof(byte)) return e.GetByte();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt32()) : Enum.Parse(t, e.GetString());
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Quaternion))
            {
                float[] v = e.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                float At(int i, float d) { return i < v.Length ? v[i] : d; }
                if (t == typeof(Vector2)) return new Vector2(At(0, 0), At(1, 0));
                if (t == typeof(Vector3)) return new Vector3(At(0, 0), At(1, 0), At(2, 0));
                if (t == typeof(Quaternion)) return Quaternion.Euler(At(0, 0), At(1, 0), At(2, 0));
                return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
            }
            if (t == typeof(Sprite)) return Sprite.Placeholder(e.GetString().TrimStart('@'));
            if (typeof(Object).IsAssignableFrom(t)) return Reference(e.GetString(), t, root);
            if (t.IsArray)
            {
                JsonElement[] items = e.EnumerateArray().ToArray();
                Array arr = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], t.GetElementType(), root), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item, t.GetGenericArguments()[0], root));
                return list;
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t) && e.ValueKind == JsonValueKind.Array)
            {
                var ev = (Events.UnityEventBase)Serialization.New(t);
                ev.m_PersistentCalls = (List<Events.PersistentCall>)Convert(e, typeof(List<Events.PersistentCall>), root);
                return ev;
            }
            object obj = Serialization.New(t);
            Fill(obj, e, root, false);
            return obj;
        }

        static Object Reference(string reference, Type t, GameObject root)
        {
            Object target;
            if (reference.StartsWith("#"))
            {
                string path = reference.Substring(1);
                target = path.Length == 0 ? root : root?.transform.Find(path)?.gameObject;
            }
            else target = Resources.Load(reference.TrimStart('@'));
            if (target == null) { Debug.LogWarning("Data: reference not found " + reference); return null; }
            if (target is GameObject go && typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
            if (t.IsInstanceOfType(target)) return target;
            Debug.LogWarning("Data: " + reference + " is not a " + t.Name);
            return null;
        }
    }
}
