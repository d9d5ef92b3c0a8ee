// Stand-in for UnityEngine.Transform, RectTransform, RectTransformUtility and DrivenRectTransformTracker (positions add up parent + local; no rotation/scale in the position math).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return parentT == null ? m_LocalPosition : parentT.position + m_LocalPosition; }
            set { m_LocalPosition = parentT == null ? value : value - parentT.position; }
        }
        internal Quaternion rotation
        {
            get { return parentT == null ? m_LocalRotation : parentT.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        internal Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == parentT) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: cannot parent an object to its own child"); return; }
            Vector3 world = position;
            Quaternion worldRot = rotation;
            SceneManagement.SceneData scene = root.go.sceneData;
            if (parentT != null) Lifetime.RemoveRef(parentT.children, this);
            parentT = p;
            if (p != null) p.children.Add(this); else go.sceneData = scene ?? SceneManagement.SceneManager.SceneForNewObject();
            // Only position and rotation are restored; localScale is kept as it was, unlike Unity,
            // which also adjusts the local scale so that the world scale stays the same.
            if (worldPositionStays) { position = world; rotation = worldRot; }
            Lifetime.RefreshTree(go);
        }

        internal void SetSiblingIndex(int index)
        {
            // The order of a root object is left untouched, unlike Unity, which reorders root
            // objects within their scene.
            if (parentT == null) return;
            List<Transform> l = parentT.children;
            Lifetime.RemoveRef(l, this);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        // Slash paths; on placeholder objects a missing path is created as blank children.
        public Transform Find(string n)
        {
            Transform t = FindNoFill(n);
            // When nothing matches and the object is not auto-filled, null comes back as in Unity;
            // the creation of blank children below has no counterpart there.
            if (t != null || !go.autoFill || go.destroyed || string.IsNullOrEmpty(n)) return t;
            t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.Child(part);
                t = next ?? Placeholders.BlankChild(t, part);
            }
            return t;
        }

        internal Transform FindNoFill(string n)
        {
            if (n == null) return null;
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.Child(part);
                if (t == null) return null;
            }
            return t;
        }
        internal Transform Child(string n)
        {
            foreach (Transform c in children) if (!c.destroyed && c.go.name == n) return c;
            return null;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        // Replaces a GameObject's plain Transform by a RectTransform (AddComponent<RectTransform>, RequireComponent).
        internal static RectTransform MakeRect(GameObject g)
        {
            RectTransform rt = g.tr as RectTransform;
            if (rt != null) return rt;
            Transform old = g.tr;
            rt = new RectTransform();
            rt.go = g;
            rt.parentT = old.parentT;
            rt.children = old.children;
            rt.m_LocalPosition = old.m_LocalPosition; rt.m_LocalRotation = old.m_LocalRotation; rt.m_LocalScale = old.m_LocalScale;
            foreach (Transform c in rt.children) c.parentT = rt;
            if (old.parentT != null) old.parentT.children[Lifetime.IndexRef(old.parentT.children, old)] = rt;
            g.components[Lifetime.IndexRef(g.components, (Component)old)] = rt;
            g.tr = rt;
            old.destroyed = true;
            return rt;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        // anchoredPosition is kept equal to localPosition.xy (anchors at the parent's pivot).
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        Vector2 ParentSize()
        {
            RectTransform p = parentT as RectTransform;
            return p != null ? p.rect.size : new Vector2(Screen.width, Screen.height);
        }
        public Rect rect
        {
            get
            {
                Vector2 ps = (m_AnchorMax.x != m_AnchorMin.x || m_AnchorMax.y != m_AnchorMin.y) ? ParentSize() : Vector2.zero;
                float w = ps.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = ps.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 ps = ParentSize();
            Vector2 sd = m_SizeDelta;
            sd[i] = size - ps[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = sd;
        }
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        AnchoredPositionX = 2, AnchoredPositionY = 4,
        AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048,
        SizeDeltaX = 4096, SizeDeltaY = 8192,
        AnchorMin = AnchorMinX | AnchorMinY, AnchorMax = AnchorMaxX | AnchorMaxY,
        Anchors = AnchorMin | AnchorMax
    }

    // Records which properties a layout drives; nothing is enforced here.
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            localPoint = (Vector2)(world - rect.position);
            // This always returns true and takes the point relative to rect.position, ignoring
            // rotation and scale, unlike Unity, which returns false when the screen ray misses the
            // rectangle's plane.
            return true;
        }
    }
}
