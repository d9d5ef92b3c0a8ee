// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's table Player.scenes (name -> builder of the root objects).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded;
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData d) { data = d; }
        public string name { get { return data == null ? null : data.name; } }
        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return Lifetime.objects.Where(g => !g.destroyed && g.tr.parentT == null && g.sceneData == d).ToArray();
        }
    }

    public static class SceneManager
    {
        static readonly List<SceneData> loaded = new List<SceneData>();
        static SceneData active, dontDestroy, building;
        static readonly List<Action> pendingLoads = new List<Action>();

        public static Scene GetActiveScene() { return new Scene(ActiveData()); }
        public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(s => s.name == name)); }

        static SceneData ActiveData()
        {
            if (active == null || !active.loaded) { active = loaded.FirstOrDefault(); }
            if (active == null) { active = NewScene("Untitled"); }
            return active;
        }
        static SceneData NewScene(string name)
        {
            SceneData d = new SceneData { name = name, loaded = true };
            loaded.Add(d);
            return d;
        }
        internal static SceneData SceneForNewObject() { return building ?? ActiveData(); }

        internal static void DontDestroy(Object target)
        {
            GameObject g = target is GameObject ? (GameObject)target : target is Component ? ((Component)target).gameObject : null;
            if (g == null || g.isAsset) return;
            if (dontDestroy == null) dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            // The whole root of any object is moved here, unlike Unity, which only accepts root
            // objects or components on them and, for a child, warns and changes nothing.
            g.tr.root.go.sceneData = dontDestroy;
        }

        // Outside a frame the load happens at once; inside a frame, at its end (Unity: "the scene loads in the next frame").
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        internal static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Player.inFrame) pendingLoads.Add(() => Load(sceneName, mode));
            else Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation(() => Load(sceneName, mode));
            Player.AddOperation(op);
            return op;
        }
        /// <summary>
        /// Nothing keeps the last loaded scene from being unloaded, unlike Unity, where
        /// UnloadSceneAsync refuses that case and returns null.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = scene.data;
            AsyncOperation op = new AsyncOperation(() => Unload(d));
            Player.AddOperation(op);
            return op;
        }

        internal static void RunPendingLoad()
        {
            while (pendingLoads.Count > 0)
            {
                Action a = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                a();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in Lifetime.objects.ToArray())
                    if (!g.destroyed && g.tr.parentT == null && g.tr.root.go.sceneData != dontDestroy) Lifetime.DestroyNow(g);
                foreach (SceneData s in loaded) s.loaded = false;
                loaded.Clear();
                active = null;
            }
            SceneData scene = NewScene(name);
            if (mode == LoadSceneMode.Single) active = scene;
            Action builder;
            // An unknown name still clears the old scene in Single mode and adds an empty scene
            // under that name, unlike Unity, which logs an error and leaves the current scene
            // loaded.
            if (!Player.scenes.TryGetValue(name, out builder)) { Console.Error.WriteLine("[Error] Scene '" + name + "' is not in Player.scenes: it loads empty"); return; }
            int before = Lifetime.objects.Count;
            SceneData prevBuilding = building;
            bool prevFill = Lifetime.autoFillNew;
            building = scene;
            Lifetime.autoFillNew = true;
            Lifetime.suspendActivation++;
            List<GameObject> made;
            try { builder(); }
            catch (Exception e) { Player.Report(e); }
            finally
            {
                Lifetime.suspendActivation--;
                building = prevBuilding;
                Lifetime.autoFillNew = prevFill;
                made = Lifetime.objects.Skip(before).Where(g => !g.destroyed).ToList();
            }
            // as a scene file would: every object exists before serialized fields are filled and Awake runs
            foreach (GameObject g in made)
                foreach (Component c in g.components.ToArray()) Placeholders.FillSerialized(c);
            foreach (GameObject g in made) if (g.tr.parentT == null) Lifetime.RefreshTree(g);
        }

        static void Unload(SceneData d)
        {
            if (d == null || !d.loaded) return;
            foreach (GameObject g in Lifetime.objects.ToArray())
                if (!g.destroyed && g.tr.parentT == null && g.sceneData == d) Lifetime.DestroyNow(g);
            d.loaded = false;
            loaded.Remove(d);
            if (active == d) active = null;
        }

        internal static void Clear()
        {
            loaded.Clear();
            pendingLoads.Clear();
            active = dontDestroy = building = null;
        }
    }
}
