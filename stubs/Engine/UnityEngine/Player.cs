// Stand-in for the Unity player loop (UnityEngine.Player: Frame/Frames/Reset), UnityEngine.Time and the reflection that calls the magic methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        // Simulated seconds per frame (Time.deltaTime = frameTime * Time.timeScale).
        internal static float frameTime = 1f / 30f;
        // Scene table the host fills: scene name -> builds that scene's root objects.
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        // DOTween (same assembly) ticks here with (deltaTime, unscaledDeltaTime).
        internal static event Action<float, float> tweenUpdate;
        // Exceptions thrown by game callbacks (logged to stderr, the frame goes on, as in Unity).
        public static readonly List<Exception> exceptions = new List<Exception>();
        internal static bool inFrame { get; private set; }
        // Raised by Reset, for the plug-ins' own state (DOTween's tweens, ...).
        internal static event Action onReset;
        // The host's real clock: once set, frame n runs no sooner than n frames' time after it started, as the Unity player's do.
        public static System.Diagnostics.Stopwatch realClock;

        class Timer { public MonoBehaviour target; public string method; public Action action; public double due; public float repeat; }
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        // Runs the frames that the real clock has made due (the time that passed while the host waited).
        public static void CatchUp() { while (realClock != null && realClock.Elapsed.TotalSeconds >= Time.frameCount * (double)frameTime) Frame(); }

        public static void Frame()
        {
            if (realClock != null)
            {
                TimeSpan wait = TimeSpan.FromSeconds(Time.frameCount * (double)frameTime) - realClock.Elapsed;
                if (wait > TimeSpan.Zero) System.Threading.Thread.Sleep(wait);
            }
            inFrame = true;
            try
            {
                Input.BeginFrame();
                Time.BeginFrame();
                Behaviour[] all = Lifetime.behaviours.ToArray();
                foreach (Behaviour b in all)
                {
                    if (b.started || !b.onEnabled || b.destroyed) continue;
                    b.started = true;
                    object r = Magic.Call(b, "Start");
                    if (r is System.Collections.IEnumerator && b is MonoBehaviour && !b.destroyed)
                        Coroutines.Start((MonoBehaviour)b, (System.Collections.IEnumerator)r, null);
                }
                foreach (Behaviour b in all)
                {
                    if (!b.started || !b.onEnabled || b.destroyed) continue;
                    Magic.Call(b, "Update");
                    if (b.HasEngineUpdate && !b.destroyed) b.EngineUpdate();
                }
                RunOperations();
                RunTimers();
                Coroutines.Resume(false);
                Raise(tweenUpdate, Time.deltaTime, Time.unscaledDeltaTime);
                foreach (Behaviour b in Lifetime.behaviours.ToArray())
                    if (b.started && b.onEnabled && !b.destroyed) Magic.Call(b, "LateUpdate");
                Coroutines.Resume(true);
                Lifetime.FlushPending();
                SceneManagement.SceneManager.RunPendingLoad();
                Lifetime.FlushPending();
            }
            finally
            {
                inFrame = false;
                Time.EndFrame();
                Input.EndFrame();
            }
        }

        static void Raise(Action<float, float> e, float dt, float udt)
        {
            if (e == null) return;
            foreach (Action<float, float> d in e.GetInvocationList())
                try { d(dt, udt); } catch (Exception ex) { Report(ex); }
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (Behaviour b in Lifetime.behaviours.ToArray())
                if (b.onEnabled && !b.destroyed) Magic.Call(b, "OnApplicationPause", paused);
        }

        // Destroys every object, clears the loaded scenes, coroutines, Time, Input, PlayerPrefs cache and Resources cache.
        public static void Reset()
        {
            Lifetime.Clear();
            Coroutines.Clear();
            timers.Clear();
            operations.Clear();
            exceptions.Clear();
            SceneManagement.SceneManager.Clear();
            Time.Reset();
            Random.rng = new System.Random(1); // the same draws on every run, so runs repeat
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            UnityEngine.EventSystems.EventSystem.pointerOverGameObject = false;
            Application.openedUrls.Clear();
            if (onReset != null) onReset();
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
            // env ENGINE_TRACE=1: also print where the callback was called from
            if (Environment.GetEnvironmentVariable("ENGINE_TRACE") != null) Console.Error.WriteLine(Environment.StackTrace);
        }

        // --- Invoke and delayed actions (scaled time) ---
        internal static void AddInvoke(MonoBehaviour b, string method, float delay, float repeat)
        {
            timers.Add(new Timer { target = b, method = method, due = Time.waitStart + Math.Max(0f, delay), repeat = repeat });
        }
        internal static void After(float delay, Action a) { timers.Add(new Timer { action = a, due = Time.waitStart + delay, repeat = -1f }); }
        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            timers.RemoveAll(t => (object)t.target == b && (method == null || t.method == method));
        }

        static void RunTimers()
        {
            foreach (Timer t in timers.ToArray())
            {
                if (t.due > Time.timeD + 1e-6 || !timers.Contains(t)) continue;
                if (t.target != null && t.target.destroyed) { timers.Remove(t); continue; }
                if (t.repeat > 0) t.due += t.repeat; else timers.Remove(t);
                try
                {
                    if (t.action != null) t.action();
                    else if (t.target.isActiveAndEnabled || t.repeat <= 0) Magic.CallByName(t.target, t.method, null);
                }
                catch (Exception e) { Report(e); }
            }
        }

        // --- Async operations: complete on the frame after they were started ---
        internal static void AddOperation(AsyncOperation op) { op.startFrame = inFrame ? Time.frameCount : Time.frameCount - 1; operations.Add(op); }
        static void RunOperations()
        {
            foreach (AsyncOperation op in operations.ToArray())
            {
                if (op.startFrame >= Time.frameCount) continue;
                if (!op.allowSceneActivation) continue;
                operations.Remove(op);
                try { op.Complete(); } catch (Exception e) { Report(e); }
            }
        }
    }

    public static class Time
    {
        internal static double timeD;
        static float m_TimeScale = 1f;
        public static float timeScale { get { return m_TimeScale; } set { m_TimeScale = Math.Max(0f, value); } }
        public static float deltaTime { get { return Player.frameTime * m_TimeScale; } }
        public static float unscaledDeltaTime { get { return Player.frameTime; } }
        internal static int frameCount { get; private set; }
        internal static void BeginFrame() { }
        // The time waits count from: the current frame's, or between frames the last frame's (so a wait of n frames' time takes n frames).
        internal static double waitStart { get { return Player.inFrame ? timeD : timeD - deltaTime; } }
        internal static void EndFrame() { timeD += deltaTime; frameCount++; }
        internal static void Reset() { timeD = 0; frameCount = 0; m_TimeScale = 1f; }
    }

    // Finds and calls the magic methods (Awake, Start, Update, ...) by reflection: any access, the most derived declaration.
    internal static class Magic
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo m;
            if (cache.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            cache[key] = m;
            return m;
        }

        internal static object Call(Behaviour b, string name) { return Invoke(b, Find(b.GetType(), name, 0), null); }
        internal static object Call(Behaviour b, string name, object arg) { return Invoke(b, Find(b.GetType(), name, 1), new[] { arg }); }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (Exception e) { Player.Report(e); return null; }
        }

        // StartCoroutine(string), Invoke(string): the method by name, any access (Unity logs when it is missing).
        internal static object CallByName(Behaviour b, string name, object[] args)
        {
            MethodInfo m = Find(b.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) { Debug.LogError("Trying to call method " + b.GetType().Name + "." + name + " which does not exist"); return null; }
            return Invoke(b, m, args);
        }
        internal static void CallIfExists(Component c, string name, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), name, args.Length);
            if (m != null) Invoke(c, m, args);
        }
    }
}
