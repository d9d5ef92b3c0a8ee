// Stand-in for UnityEngine.GameObject, plus the bookkeeping of live objects (activation, Awake/OnEnable/OnDisable, Destroy).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal bool isAsset;      // a prefab or bundle asset: not in the scene, never awake
        [NonSerialized] internal bool autoFill;     // a placeholder: missing children/components appear on demand
        [NonSerialized] internal SceneManagement.SceneData sceneData; // for root objects
        bool m_Active = true;
        public int layer;

        public GameObject(string name) : this(name, false, Lifetime.autoFillNew) { }
        internal GameObject(string name, bool asset, bool fill, bool rect = false)
        {
            base.name = name;
            isAsset = asset;
            autoFill = fill;
            tr = (rect || fill) ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            if (!asset) { sceneData = SceneManagement.SceneManager.SceneForNewObject(); Lifetime.Register(this); }
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy { get { return !destroyed && !isAsset && m_Active && (tr.parentT == null || tr.parentT.go.activeInHierarchy); } }

        internal void SetActiveRaw(bool value) { m_Active = value; }
        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Lifetime.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        internal Component AddComponent(Type type) { return Lifetime.AddComponent(this, type, true); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        internal Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // On a placeholder object, a missing component is created on demand. Unity's
            // GetComponent gives null when no such component is present.
            return autoFill && !destroyed ? Placeholders.AutoAdd(this, type) : null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        internal Component[] GetComponents(Type type) { return (Component[])Lifetime.TypedArray(components.Where(c => !c.destroyed && type.IsInstanceOfType(c)), type, typeof(Component)); }

        internal T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (T c in Walk<T>(includeInactive)) return c;
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Walk<T>(includeInactive).ToArray(); }

        IEnumerable<T> Walk<T>(bool includeInactive)
        {
            if (!includeInactive && !m_Active) yield break;
            foreach (Component c in components.ToArray()) if (!c.destroyed && c is T) yield return (T)(object)c;
            foreach (Transform child in tr.children.ToArray())
                foreach (T c in child.go.Walk<T>(includeInactive)) yield return c;
        }

        public T GetComponentInParent<T>()
        {
            // This stub also searches inactive objects on the way up. Unity's GetComponentInParent
            // without includeInactive skips components on inactive objects.
            for (Transform t = tr; t != null; t = t.parentT)
                foreach (Component c in t.go.components) if (!c.destroyed && c is T) return (T)(object)c;
            return default(T);
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject r in Lifetime.objects.ToArray())
                    if (r.tr.parentT == null && r.name == parts[0] && r.activeInHierarchy)
                    {
                        Transform t = r.tr.FindNoFill(parts[1]);
                        if (t != null && t.go.activeInHierarchy) return t.go;
                    }
                return null;
            }
            foreach (GameObject g in Lifetime.objects) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
            return null;
        }
        internal void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour) Magic.CallIfExists(c, methodName, value);
        }
    }

    // Live objects, activation and destruction.
    internal static class Lifetime
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();     // live scene objects, creation order
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();   // live scene behaviours, creation order
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static bool autoFillNew; // while the host's scene builder runs: new objects are placeholders
        internal static int suspendActivation; // while > 0 (scene build, cloning) Awake/OnEnable wait

        internal static void Register(GameObject g) { objects.Add(g); }

        // List operations by reference: Object.Equals treats every destroyed object as equal to null (and to each other).
        internal static int IndexRef<T>(List<T> list, T item) where T : class { for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) return i; return -1; }
        internal static void RemoveRef<T>(List<T> list, T item) where T : class { int i = IndexRef(list, item); if (i >= 0) list.RemoveAt(i); }

        internal static Array TypedArray(IEnumerable<Object> items, Type type, Type fallback = null)
        {
            List<Object> list = items.ToList();
            Array a = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : fallback ?? typeof(Object), list.Count);
            for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
            return a;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.activeInHierarchy) yield return g;
                yield break;
            }
            foreach (GameObject g in objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static Component AddComponent(GameObject g, Type type, bool fill)
        {
            if (g == null || g.destroyed) throw new NullReferenceException("AddComponent on a destroyed GameObject");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) Transform.MakeRect(g);
                return g.tr;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && g.GetComponents(rc.m_Type0).Length == 0 && !rc.m_Type0.IsAbstract) AddComponent(g, rc.m_Type0, fill);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null && !g.isAsset) behaviours.Add(b);
            if (fill && suspendActivation == 0) Placeholders.FillSerialized(c);
            if (b != null && suspendActivation == 0) Refresh(b);
            return c;
        }

        // Awake / OnEnable / OnDisable as the behaviour's active state asks.
        internal static void Refresh(Behaviour b)
        {
            if (b.destroyed || b.go == null || b.go.isAsset || suspendActivation > 0) return;
            bool active = b.go.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Magic.Call(b, "Awake");
                if (b.destroyed || b.go == null) return;
                active = b.go.activeInHierarchy;
            }
            bool on = active && b.enabled;
            if (on && !b.onEnabled) { b.onEnabled = true; Magic.Call(b, "OnEnable"); }
            else if (!on && b.onEnabled) { b.onEnabled = false; Magic.Call(b, "OnDisable"); }
            if (!active && b is MonoBehaviour) Coroutines.Stop((MonoBehaviour)b, c => true);
        }

        internal static void RefreshTree(GameObject g)
        {
            if (g.destroyed || suspendActivation > 0) return;
            foreach (Component c in g.components.ToArray()) if (c is Behaviour) Refresh((Behaviour)c);
            foreach (Transform child in g.tr.children.ToArray()) RefreshTree(child.go);
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the Transform component is not allowed"); return; }
            if (!immediate)
            {
                if (!obj.destroyPending) { obj.destroyPending = true; pendingDestroy.Add(obj); }
                return;
            }
            DestroyNow(obj);
        }

        internal static void FlushPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject g = obj as GameObject;
            if (g != null)
            {
                // OnDisable for the whole tree first, then OnDestroy, children before their parent is detached.
                DisableTree(g);
                DestroyTree(g);
                if (g.tr.parentT != null) RemoveRef(g.tr.parentT.children, g.tr);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.onEnabled) { b.onEnabled = false; Magic.Call(b, "OnDisable"); }
                if (b is MonoBehaviour) { Coroutines.Stop((MonoBehaviour)b, x => true); Player.CancelInvoke((MonoBehaviour)b, null); }
                if (b != null && b.awoken) Magic.Call(b, "OnDestroy");
                c.destroyed = true;
                if (c.go != null) RemoveRef(c.go.components, c);
                if (b != null) RemoveRef(behaviours, b);
                return;
            }
            obj.destroyed = true;
        }

        static void DisableTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.onEnabled && !b.destroyed) { b.onEnabled = false; Magic.Call(b, "OnDisable"); }
            }
            foreach (Transform child in g.tr.children.ToArray()) DisableTree(child.go);
        }

        static void DestroyTree(GameObject g)
        {
            if (g.destroyed) return;
            foreach (Component c in g.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b is MonoBehaviour) { Coroutines.Stop((MonoBehaviour)b, x => true); Player.CancelInvoke((MonoBehaviour)b, null); }
                if (b != null && b.awoken && !b.destroyed) Magic.Call(b, "OnDestroy");
            }
            foreach (Transform child in g.tr.children.ToArray()) DestroyTree(child.go);
            foreach (Component c in g.components) { c.destroyed = true; if (c is Behaviour) RemoveRef(behaviours, (Behaviour)c); }
            g.destroyed = true;
            RemoveRef(objects, g);
        }

        // Destroys everything, as the app quitting does: OnDisable and OnDestroy run (Player.Reset).
        internal static void Clear()
        {
            foreach (GameObject g in objects.ToArray()) if (g.tr.parentT == null) DestroyNow(g);
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            suspendActivation = 0;
            autoFillNew = false;
        }
    }
}
