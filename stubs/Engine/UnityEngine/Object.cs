// Stand-in for UnityEngine.Object, Component, Behaviour, MonoBehaviour and the engine's attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyPending;
        [NonSerialized] string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o != null || other == null) return this == o;
            return false;
        }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return (destroyed ? "null" : name) + " (" + GetType().FullName + ")"; }

        internal Object CloneAsset() { Object o = (Object)MemberwiseClone(); o.destroyed = false; o.destroyPending = false; return o; }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original); }

        public static void Destroy(Object obj) { Lifetime.Destroy(obj, false); }
        public static void DontDestroyOnLoad(Object target) { SceneManagement.SceneManager.DontDestroy(target); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        internal static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Lifetime.FindAll(type)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Lifetime.FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        // The array is of the asked type, as in Unity (so `as T[]` works).
        public static Object[] FindObjectsOfType(Type type) { return (Object[])Lifetime.TypedArray(Lifetime.FindAll(type), type); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        /// <summary>
        /// This overload is internal in this stub, while Unity's Component exposes
        /// GetComponentInChildren&lt;T&gt;(bool includeInactive) publicly.
        /// </summary>
        internal T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        // Engine components that tick (VideoPlayer, ...) override this; called in the Update phase.
        internal virtual void EngineUpdate() { }
        internal virtual bool HasEngineUpdate { get { return false; } }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] internal bool awoken, onEnabled, started;

        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; if (go != null) Lifetime.Refresh(this); }
        }
        /// <summary>
        /// Internal in this stub, while Unity's Behaviour has isActiveAndEnabled as a public
        /// property.
        /// </summary>
        internal bool isActiveAndEnabled { get { return !destroyed && go != null && go.activeInHierarchy && m_Enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        internal Coroutine StartCoroutine(string methodName, object value)
        {
            object r = Magic.CallByName(this, methodName, value == null ? null : new object[] { value });
            IEnumerator e = r as IEnumerator;
            return e == null ? null : Coroutines.Start(this, e, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.root == routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }

        public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time, -1f); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0;
        /// <summary>
        /// Unity's RequireComponent also has constructors taking two or three types; this stub
        /// takes only one.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is dropped in this stub, unlike Unity, whose attribute keeps it as
        /// componentMenu.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }

    public class UnityException : Exception
    {
        /// <summary>
        /// These constructors are internal in this stub, whereas Unity's UnityException offers
        /// public ones, including a parameterless one.
        /// </summary>
        internal UnityException(string message) : base(message) { }
        internal UnityException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName) { this.oldName = oldName; }
        /// <summary>
        /// Internal here, while Unity exposes oldName as a public read-only property.
        /// </summary>
        internal string oldName { get; private set; }
    }
}

namespace UnityEngine.Networking
{
    // The game only imports this namespace; a namespace needs a type to exist in an assembly.
    internal static class NamespaceMarker { }
}
