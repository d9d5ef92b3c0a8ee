// Stand-in for UnityEngine.EventSystems (UIBehaviour, EventSystem, EventTrigger, pointer data, handler interfaces) and UnityEngine.Events (UnityEvent, UnityAction).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
    }

    public class EventSystem : UIBehaviour
    {
        // What IsPointerOverGameObject answers ("the tap is on the UI").
        internal static bool pointerOverGameObject;
        static EventSystem m_Current;

        // The scene's EventSystem; a scene always has one, so one is made when none is there.
        public static EventSystem current
        {
            get
            {
                if (m_Current != null && m_Current.isActiveAndEnabled) return m_Current;
                m_Current = Object.FindObjectOfType<EventSystem>();
                // Unity's EventSystem.current gives null when no EventSystem is enabled; only this
                // stub makes a new object here.
                if (m_Current == null) m_Current = new GameObject("EventSystem", false, false).AddComponent<EventSystem>();
                return m_Current;
            }
            set { m_Current = value; }
        }
        /// <summary>
        /// This stub ignores pointerId and does no raycast, so the answer is the static flag alone.
        /// Unity checks whether that pointer is over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverGameObject; }
    }

    public class BaseEventData
    {
        internal BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerClick = 4, Drag = 5,
        BeginDrag = 13, EndDrag = 14
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        [SerializeField] List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get { return m_Delegates; } set { m_Delegates = value; } }

        // Runs the callbacks registered for that event type (what the event system would do).
        internal void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in m_Delegates.ToArray()) if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
    }
}

namespace UnityEngine.Events
{
    internal delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase { }

    // Runtime listeners only; Invoke calls them in the order they were added.
    [Serializable]
    internal class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();
        internal void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        /// <summary>
        /// Only listeners added with AddListener run here, because the list is not serialized.
        /// Unity's Invoke also runs the persistent listeners that are stored on the event.
        /// </summary>
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}
