// Stand-in for UnityEngine's built-in components and assets: Camera, Canvas, CanvasGroup, renderers, Animator, ParticleSystem, TextMesh, Sprite, textures, AudioClip, TextAsset, ScriptableObject; Rendering.SortingGroup; Video.VideoPlayer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;

        // The first live, enabled camera.
        public static Camera main { get { return (Camera)Lifetime.FindAll(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled); } }
        public static Camera[] allCameras { get { return Lifetime.FindAll(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray(); } }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        // Orthographic view math, the camera looking down +z with no rotation.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2f, w = h * aspect;
            return new Vector3((p.x - c.x) / w + 0.5f, (p.y - c.y) / h + 0.5f, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2f, w = h * aspect;
            return new Vector3(c.x + (v.x - 0.5f) * w, c.y + (v.y - 0.5f) * h, c.z + v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Ray ScreenPointToRay(Vector3 s) { Vector3 w = ScreenToWorldPoint(s); return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward); }
        public void Render() { }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool overrideSorting;
        public float planeDistance = 100f;
        public float scaleFactor = 1f;
        public bool isRootCanvas { get { Transform p = transform.parent; return p == null || p.GetComponentInParentNoFill<Canvas>() == null; } }
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public Material material, sharedMaterial;
        public Material[] materials = new Material[0], sharedMaterials = new Material[0];
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
        [NonSerialized] MaterialPropertyBlock m_Block;
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(m_Block); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = new MaterialPropertyBlock(); m_Block.CopyFrom(properties); }
    }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size = Vector2.one;
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class TrailRenderer : Renderer
    {
        public float time = 5f, startWidth = 1f, endWidth = 1f;
        public void Clear() { }
    }
    public sealed class LineRenderer : Renderer { }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public float GetFloat(string name) { object v; return values.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public Color GetColor(string name) { object v; return values.TryGetValue(name, out v) && v is Color ? (Color)v : new Color(0, 0, 0, 0); }
        public void Clear() { values.Clear(); }
        public bool isEmpty { get { return values.Count == 0; } }
        internal void CopyFrom(MaterialPropertyBlock o) { values.Clear(); if (o != null) foreach (var kv in o.values) values[kv.Key] = kv.Value; }
    }

    public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
        public void SetFloat(string n, float v) { values[n] = v; }
        public float GetFloat(string n) { object v; return values.TryGetValue(n, out v) && v is float ? (float)v : 0f; }
        public void SetColor(string n, Color v) { values[n] = v; }
        public Color GetColor(string n) { object v; return values.TryGetValue(n, out v) && v is Color ? (Color)v : color; }
        public void SetTexture(string n, Texture v) { values[n] = v; }
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public class Font : Object { }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public float characterSize = 1f;
        public int fontSize;
        public Color color = Color.white;
        public TextAnchor anchor;
        public TextAlignment alignment;
    }

    // A ParticleSystem is alive for `duration` seconds (scaled) after it starts.
    public sealed class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        [NonSerialized] double m_Start = Time.timeD;
        [NonSerialized] bool m_Stopped;
        public bool isPlaying { get { return !m_Stopped && (loop || Time.timeD - m_Start < duration); } }
        public bool isStopped { get { return !isPlaying; } }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
        public void Play() { m_Start = Time.timeD; m_Stopped = false; }
        public void Play(bool withChildren) { Play(); }
        public void Stop() { m_Stopped = true; }
        public void Stop(bool withChildren) { Stop(); }
        public void Clear() { }
        public void Simulate(float t) { }
    }

    public class RuntimeAnimatorController : Object { }

    // Keeps the state name Play was given and the parameters; nothing is animated.
    public sealed class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        public string currentStateName { get; private set; }
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        [NonSerialized] float m_StateTime;
        [NonSerialized] int m_EventsSent;
        public void Play(string stateName) { Play(stateName, 0, stateName == currentStateName ? float.NegativeInfinity : 0f); }
        public void Play(string stateName, int layer) { Play(stateName); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            currentStateName = stateName;
            if (normalizedTime != float.NegativeInfinity) { m_StateTime = 0f; m_EventsSent = 0; }
        }
        // The state's clip events (PrefabTable.clipEvents) reach the animator's object as SendMessage when their time comes.
        internal override bool HasEngineUpdate { get { return true; } }
        internal override void EngineUpdate()
        {
            string[] events;
            if (currentStateName == null || !PrefabTable.clipEvents.TryGetValue(currentStateName, out events)) return;
            m_StateTime += Time.deltaTime * speed;
            while (m_EventsSent < events.Length)
            {
                string[] e = events[m_EventsSent].Split(' ');
                if (float.Parse(e[0], System.Globalization.CultureInfo.InvariantCulture) > m_StateTime) break;
                m_EventsSent++;
                gameObject.SendMessage(e[1], e[2]);
            }
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { currentStateName = stateName; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return triggers.Contains(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void Rebind() { }
        public void Update(float deltaTime) { }
    }

    public sealed class AudioClip : Object
    {
        public float length { get { return 1f; } }
        public int samples { get { return 44100; } }
        public int frequency { get { return 44100; } }
        public int channels { get { return 2; } }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        internal byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes ?? System.Text.Encoding.UTF8.GetBytes(m_Text); } }
        public override string ToString() { return m_Text; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Placeholders.NewInstance(type); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(string className)
        {
            Type t = Assets.GameType(className, typeof(ScriptableObject)) ?? typeof(Object).Assembly.GetType("UnityEngine." + className);
            return t == null ? null : CreateInstance(t);
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { m_Width = width; m_Height = height; format = textureFormat; }
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!WWW.ImageSize(data, out w, out h)) return false;
            m_Width = w; m_Height = h;
            return true;
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void SetPixel(int x, int y, Color color) { }
        public Color GetPixel(int x, int y) { return Color.white; }
        public byte[] EncodeToPNG() { return new byte[0]; }
        public void Resize(int w, int h) { m_Width = w; m_Height = h; }
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
    }

    public sealed class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
        public static RenderTexture active { get; set; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f)); } }
        Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    internal static class ComponentExtensions
    {
        internal static T GetComponentInParentNoFill<T>(this Transform t) where T : Component
        {
            for (; t != null; t = t.parentT)
                foreach (Component c in t.go.components) if (!c.destroyed && c is T) return (T)c;
            return null;
        }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAspectRatio { NoScaling = 0, FitVertically = 1, FitHorizontally = 2, FitInside = 3, FitOutside = 4, Stretch = 5 }
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public sealed class VideoClip : Object { public double length { get { return VideoPlayer.playSeconds; } } }

    // Plays for VideoPlayer.playSeconds of scaled time, then stops (unless looping) and raises loopPointReached.
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public static float playSeconds = 2f;
        public event EventHandler loopPointReached, started, prepareCompleted;

        public VideoRenderMode renderMode;
        public VideoAspectRatio aspectRatio;
        public VideoSource source;
        public VideoClip clip;
        public string url;
        public Camera targetCamera;
        public RenderTexture targetTexture;
        public bool isLooping, playOnAwake, waitForFirstFrame = true, skipOnDrop = true;
        public float playbackSpeed = 1f;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] double m_Elapsed;

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isPrepared { get { return true; } }
        public double time { get { return m_Elapsed; } set { m_Elapsed = value; } }
        public double length { get { return playSeconds; } }

        public void Play()
        {
            if (m_Playing && !m_Paused) return;
            if (!m_Playing) m_Elapsed = 0;
            m_Playing = true; m_Paused = false;
            Raise(started);
        }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void Stop() { m_Playing = m_Paused = false; m_Elapsed = 0; }
        public void Prepare() { Raise(prepareCompleted); }

        internal override bool HasEngineUpdate { get { return true; } }
        internal override void EngineUpdate()
        {
            if (!isPlaying) return;
            m_Elapsed += Time.deltaTime * playbackSpeed;
            if (m_Elapsed + 1e-6 < playSeconds) return;
            if (isLooping) m_Elapsed = 0; else { m_Playing = false; m_Elapsed = 0; }
            Raise(loopPointReached);
        }

        void Raise(EventHandler h)
        {
            if (h == null) return;
            try { h(this); } catch (Exception e) { Player.Report(e); }
        }
    }
}
