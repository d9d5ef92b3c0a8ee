// Stand-in for UnityEngine.Resources, AsyncOperation/ResourceRequest and AssetBundle: data files from Resources.root, blank placeholders for prefabs and art.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        readonly Action m_Action;
        internal int startFrame;
        bool m_Allow = true;
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get { return m_Allow; } set { m_Allow = value; } }

        internal AsyncOperation() { }
        internal AsyncOperation(Action action) { m_Action = action; }
        /// <summary>
        /// Completing runs the stored action right away, and allowSceneActivation is kept but never
        /// read here. In Unity, setting it to false holds a scene load just before activation.
        /// </summary>
        internal void Complete()
        {
            try { if (m_Action != null) m_Action(); }
            finally { isDone = true; }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        // Where the data files are (src/Resources is copied beside the game's assembly).
        internal static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// When no data file matches, this stub still returns a blank placeholder for prefabs,
        /// components, sprites and other art, built from PrefabTable or from the game class named
        /// like the asset. Unity returns null for any path with no asset. Data types (TextAsset and
        /// the game's ScriptableObjects) still give null here when the file is missing.
        /// </summary>
        internal static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = path + "|" + (IsPrefabKind(type) ? "prefab" : type.FullName);
            Object o;
            if (cache.TryGetValue(key, out o) && !Object.IsNull(o)) return Want(o, type);
            o = LoadFile(path, type) ?? Assets.Placeholder(path, type);
            if (o != null) cache[key] = o;
            return Want(o, type);
        }

        static bool IsPrefabKind(Type t) { return t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

        // A prefab asked for as a component type gives that component of the prefab.
        static Object Want(Object o, Type type)
        {
            GameObject g = o as GameObject;
            if (g != null && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest();
            r.m_Asset = Load(path, type);
            Player.AddOperation(r);
            return r;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        internal static Object[] LoadAll(string path, Type type)
        {
            List<Object> list = new List<Object>();
            string dir = Path.Combine(root, path ?? "");
            if (!Directory.Exists(dir)) return (Object[])Lifetime.TypedArray(list, type);
            foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                Object o = Load(rel, type);
                if (o != null && type.IsInstanceOfType(o) && Lifetime.IndexRef(list, o) < 0) list.Add(o);
            }
            return (Object[])Lifetime.TypedArray(list, type);
        }

        /// <summary>
        /// No assets are freed: the cache keeps every loaded object, and the operation only waits
        /// its turn in Player. Unity's call unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); Player.AddOperation(op); return op; }

        internal static void Reset() { cache.Clear(); }

        static string FindFile(string path)
        {
            string full = Path.Combine(root, path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
                .OrderBy(f => f.EndsWith(".json") ? 0 : f.EndsWith(".txt") ? 1 : 2).FirstOrDefault();
        }

        // TextAsset from a data file, or a ScriptableObject filled from its JSON. Asked for no type, a JSON file is a
        // ScriptableObject when a "$type" key names the class or the file name ends with a game ScriptableObject's name.
        static Object LoadFile(string path, Type type)
        {
            string file = FindFile(path);
            if (file == null) return null;
            string name = Path.GetFileNameWithoutExtension(file);
            bool json = file.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
            if (json && (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object)))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    Type t = type;
                    JsonElement tn;
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("$type", out tn))
                    {
                        Type named = Assets.GameType(tn.GetString(), typeof(ScriptableObject));
                        if (named != null && type.IsAssignableFrom(named)) t = named;
                    }
                    if (t == typeof(Object)) t = Assets.ScriptableBySuffix(name) ?? t; // "TutorialLanguageData" -> LanguageData
                    if (typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        ScriptableObject so = ScriptableObject.CreateInstance(t);
                        so.name = name;
                        Json.Fill(so, doc.RootElement);
                        return so;
                    }
                }
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                TextAsset ta = new TextAsset(File.ReadAllText(file));
                ta.name = name;
                return ta;
            }
            return null;
        }
    }

    // A bundle is a named set of placeholder assets: every name its filter accepts (all names when none is given).
    public class AssetBundle : Object
    {
        readonly Func<string, bool> m_Contains;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        AssetBundle(string bundleName, Func<string, bool> contains) { name = bundleName; m_Contains = contains; }

        public static AssetBundle Create(string name, Func<string, bool> contains)
        {
            return new AssetBundle(name, contains);
        }

        public bool Contains(string assetName) { return !destroyed && assetName != null && (m_Contains == null || m_Contains(assetName)); }

        public T LoadAsset<T>(string assetName) where T : Object { return LoadAsset(assetName, typeof(T)) as T; }
        /// <summary>
        /// No bundle data is read. Every name the filter accepts gives a freshly built placeholder,
        /// made the same way as Resources.Load makes one, and then kept per name and kind until
        /// Unload. A real Unity bundle returns null for names it does not hold.
        /// </summary>
        public Object LoadAsset(string assetName, Type type)
        {
            if (!Contains(assetName)) return null;
            type = type ?? typeof(Object);
            bool prefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string key = assetName + "|" + (prefab ? "prefab" : type.FullName);
            Object o;
            if (!m_Loaded.TryGetValue(key, out o) || Object.IsNull(o))
            {
                o = Assets.Placeholder(assetName, type);
                if (o == null) return null;
                m_Loaded[key] = o;
            }
            GameObject g = o as GameObject;
            if (g != null && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            return type.IsInstanceOfType(o) ? o : null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest();
            r.m_Asset = LoadAsset(name, type);
            Player.AddOperation(r);
            return r;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in m_Loaded.Values) if (!Object.IsNull(o)) Lifetime.DestroyNow(o);
            m_Loaded.Clear();
            destroyed = true;
        }
    }

    // Blank placeholder assets, and the lookup of the game's types by name.
    internal static class Assets
    {
        static readonly Dictionary<string, Type> byName = new Dictionary<string, Type>();
        static int assemblyCount;

        // The game type (in any loaded assembly but the engine's) of that simple name deriving from baseType.
        internal static Type GameType(string name, Type baseType)
        {
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            if (asms.Length != assemblyCount)
            {
                assemblyCount = asms.Length;
                byName.Clear();
                foreach (Assembly a in asms)
                {
                    if (a == typeof(Object).Assembly || a.IsDynamic) continue;
                    string an = a.GetName().Name;
                    if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "mscorlib" || an == "netstandard" || an.StartsWith("xunit")) continue;
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in ts)
                        if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !byName.ContainsKey(t.Name)) byName[t.Name] = t;
                }
            }
            Type r;
            return !string.IsNullOrEmpty(name) && byName.TryGetValue(name, out r) && baseType.IsAssignableFrom(r) ? r : null;
        }

        internal static Type ScriptableBySuffix(string fileName)
        {
            GameType("", typeof(Object));
            return byName.Values.Where(t => typeof(ScriptableObject).IsAssignableFrom(t) && fileName.EndsWith(t.Name, StringComparison.Ordinal))
                .OrderByDescending(t => t.Name.Length).FirstOrDefault();
        }

        static Dictionary<string, Type> engineTypes;
        // An engine or plug-in type (any namespace of the Engine assembly) by simple name.
        static Type EngineType(string name)
        {
            if (engineTypes == null)
            {
                engineTypes = new Dictionary<string, Type>();
                foreach (Type t in typeof(Object).Assembly.GetTypes())
                    if (t.IsPublic && typeof(Object).IsAssignableFrom(t) && !engineTypes.ContainsKey(t.Name)) engineTypes[t.Name] = t;
            }
            Type r;
            return engineTypes.TryGetValue(name, out r) ? r : null;
        }

        // CONTRACT "Placeholders": by the type asked for, else the table, else the game class named like the asset.
        internal static Object Placeholder(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            // data (a TextAsset, the game's ScriptableObjects) with no file is missing, as in Unity
            if (type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type) && !Placeholders.IsEngineType(type)) return null;
            if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(Object))
                return Blank(type, name);
            string entry = PrefabTable.Lookup(name);
            if (entry == null)
            {
                Type t = GameType(name, typeof(Component));
                if (t != null) entry = t.Name;
                else if (type == typeof(Object) && IsSpritePath(path)) return Blank(typeof(Sprite), name);
                else entry = "";
            }
            string[] parts = entry.Split(';');
            Type asset = parts[0].Length == 0 || parts[0].Contains(":") ? null : EngineType(parts[0].Trim());
            if (asset != null && !typeof(Component).IsAssignableFrom(asset)) return type == typeof(Object) ? Blank(asset, name) : null;
            GameObject g = new GameObject(name, true, true, true);
            foreach (string part in parts)
            {
                int colon = part.IndexOf(':');
                Transform at = colon < 0 ? g.tr : g.tr.Find(part.Substring(0, colon).Trim());
                foreach (string comp in (colon < 0 ? part : part.Substring(colon + 1)).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    AddSpec(at.go, comp.Trim(), name);
            }
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && g.GetComponents(type).Length == 0) Lifetime.AddComponent(g, type, true);
            return g;
        }

        // "Type" or "Type{prop=value prop2=x y z}" (one property: the rest of the braces is its value).
        static void AddSpec(GameObject g, string spec, string prefab)
        {
            string props = null;
            int brace = spec.IndexOf('{');
            if (brace >= 0) { props = spec.Substring(brace + 1).TrimEnd('}'); spec = spec.Substring(0, brace); }
            Type t = GameType(spec, typeof(Component)) ?? EngineType(spec);
            if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogWarning("PrefabTable: no component type " + spec + " for " + prefab); return; }
            Component c = g.GetComponents(t).FirstOrDefault() ?? Lifetime.AddComponent(g, t, true);
            if (props == null || c == null) return;
            int eq = props.IndexOf('=');
            PropertyInfo p = t.GetProperty(props.Substring(0, eq).Trim());
            float[] v = props.Substring(eq + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            // no such property: a serialized Color[] field, the colours as "r g b a" groups
            if (p == null) { t.GetField(props.Substring(0, eq).Trim()).SetValue(c, Enumerable.Range(0, v.Length / 4).Select(i => new Color(v[4 * i], v[4 * i + 1], v[4 * i + 2], v[4 * i + 3])).ToArray()); return; }
            object value = p.PropertyType == typeof(Vector3) ? (object)new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f)
                : p.PropertyType == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : System.Convert.ChangeType(v[0], p.PropertyType, CultureInfo.InvariantCulture);
            p.SetValue(c, value);
        }

        static bool IsSpritePath(string path)
        {
            return path.StartsWith("Texture/") || path.StartsWith("Textures/") || path.StartsWith("Sprites/") || path.Contains("/Texture/");
        }

        internal static Object Blank(Type type, string name)
        {
            Object o;
            if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(100, 100);
            else if (type == typeof(RenderTexture)) o = new RenderTexture(256, 256, 24);
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) o = ScriptableObject.CreateInstance(type);
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Object)) o = (Object)Placeholders.NewInstance(type);
            else return null;
            o.name = name;
            return o;
        }
    }

    // Fills an object's serialized fields from JSON by field name (ScriptableObject data files).
    internal static class Json
    {
        internal static void Fill(object target, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsInitOnly || Placeholders.NotSerialized(f)) continue;
                    JsonElement v;
                    if (!e.TryGetProperty(f.Name, out v))
                    {
                        var old = f.GetCustomAttributes(typeof(Serialization.FormerlySerializedAs), false).Cast<Serialization.FormerlySerializedAs>()
                            .FirstOrDefault(a => e.TryGetProperty(a.oldName, out v));
                        if (old == null) continue;
                    }
                    try { f.SetValue(target, Convert(v, f.FieldType)); }
                    catch (Exception ex) { Debug.LogError("JSON field " + t.Name + "." + f.Name + ": " + ex.Message); }
                }
        }

        internal static object Convert(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.String && v.GetString() == "true");
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive)
            {
                string s = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                return System.Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t)) return v.ValueKind == JsonValueKind.String ? Resources.Load(v.GetString(), t) : null;
            if (t.IsArray)
            {
                List<object> items = v.EnumerateArray().Select(x => Convert(x, t.GetElementType())).ToList();
                Array a = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                System.Collections.IList l = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (JsonElement x in v.EnumerateArray()) l.Add(Convert(x, t.GetGenericArguments()[0]));
                return l;
            }
            object o = Placeholders.NewInstance(t);
            Fill(o, v);
            return o;
        }
    }
}
