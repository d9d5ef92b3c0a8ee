// Stand-in for UnityEngine's built-in components and assets: Camera, Canvas, CanvasGroup, renderers, Animator, ParticleSystem, TextMesh, Sprite, textures, AudioClip, TextAsset, ScriptableObject; Rendering.SortingGroup; Video.VideoPlayer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Defaults to true here, where a new Unity camera starts as perspective.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        // The first live, enabled camera.
        public static Camera main { get { return (Camera)Lifetime.FindAll(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled); } }
        internal int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        internal float aspect { get { return (float)pixelWidth / pixelHeight; } }

        // Orthographic view math, the camera looking down +z with no rotation.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2f, w = h * aspect;
            return new Vector3((p.x - c.x) / w + 0.5f, (p.y - c.y) / h + 0.5f, p.z - c.z);
        }
        internal Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2f, w = h * aspect;
            return new Vector3(c.x + (v.x - 0.5f) * w, c.y + (v.y - 0.5f) * h, c.z + v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        internal Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public bool isRootCanvas { get { Transform p = transform.parent; return p == null || p.GetComponentInParentNoFill<Canvas>() == null; } }
        /// <summary>
        /// Does nothing here; in Unity it forces pending canvas layout and rebuilds to run at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Renderer : Component
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
        [NonSerialized] MaterialPropertyBlock m_Block;
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(m_Block); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = new MaterialPropertyBlock(); m_Block.CopyFrom(properties); }
    }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class TrailRenderer : Renderer { }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetColor(string name, Color value) { values[name] = value; }
        internal void CopyFrom(MaterialPropertyBlock o) { values.Clear(); if (o != null) foreach (var kv in o.values) values[kv.Key] = kv.Value; }
    }

    public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4 }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public float characterSize = 1f;
    }

    // A ParticleSystem is alive for `duration` seconds (scaled) after it starts.
    public sealed class ParticleSystem : Component
    {
        internal float duration = 1f;
        internal bool loop;
        /// <summary>
        /// The clock starts when the component is created and nothing here restarts or stops it, so
        /// the system counts as alive by time alone, not by particles still left as in Unity.
        /// </summary>
        [NonSerialized] double m_Start = Time.timeD;
        internal bool isPlaying { get { return loop || Time.timeD - m_Start < duration; } }
        public bool IsAlive() { return isPlaying; }
    }

    // Keeps the state name Play was given and the parameters; nothing is animated.
    public sealed class Animator : Behaviour
    {
        internal string currentStateName { get; private set; }
        internal float speed = 1f;
        [NonSerialized] float m_StateTime;
        [NonSerialized] int m_EventsSent;
        public void Play(string stateName) { Play(stateName, 0, stateName == currentStateName ? float.NegativeInfinity : 0f); }
        internal void Play(string stateName, int layer, float normalizedTime)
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
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts exactly one second here, whatever its sound, so a non-looping
        /// AudioSource stops after one second of unscaled time.
        /// </summary>
        internal float length { get { return 1f; } }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        internal TextAsset(string text) { m_Text = text ?? ""; }
        public string text { get { return m_Text; } }
        public override string ToString() { return m_Text; }
    }

    public class ScriptableObject : Object
    {
        internal static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Placeholders.NewInstance(type); }
    }

    public enum TextureFormat { RGBA32 = 4, DXT1 = 10 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// Format and mipChain are ignored and no pixel data is kept; only width and height are
        /// stored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { m_Width = width; m_Height = height; }
    }

    public sealed class RenderTexture : Texture
    {
        internal RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        internal Rect rect { get; private set; }
        internal float pixelsPerUnit { get; private set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f)); } }
        Sprite() { }
        /// <summary>
        /// The pivot is ignored, so bounds stay centred on the origin, while Unity offsets a
        /// sprite's bounds by its pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        internal static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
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
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane = 0 }

    // Plays for VideoPlayer.playSeconds of scaled time, then stops (unless looping) and raises loopPointReached.
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        internal static float playSeconds = 2f;
        public event EventHandler loopPointReached;

        public VideoRenderMode renderMode;
        internal bool isLooping;
        internal float playbackSpeed = 1f;
        [NonSerialized] bool m_Playing;
        [NonSerialized] double m_Elapsed;

        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            if (m_Playing) return;
            m_Elapsed = 0;
            m_Playing = true;
        }
        public void Stop() { m_Playing = false; m_Elapsed = 0; }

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
