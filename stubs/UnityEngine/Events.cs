// Stand-in for the Unity engine (UnityEngine.Events, UnityEngine.EventSystems): Unity is the host and is not rebuilt here.
// Events keep their listeners and call them on Invoke; there is no pointer input, so the handlers are called by their callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        readonly List<(Object target, string method, Object argument)> persistent = new List<(Object, string, Object)>();
        public void RemoveAllListeners() => listeners.Clear();
        /// <summary>
        /// For the host: a call that the scene sets (as Unity's Inspector does): a method of a target object, with no
        /// argument or an object argument. Run-time listeners don't remove it; an instantiated copy keeps it.
        /// </summary>
        public void AddPersistentListener(Object target, string method, Object argument = null) => persistent.Add((target, method, argument));
        /// <summary>An instantiated copy keeps no listeners added at run time, as in Unity; its persistent calls point at the copy's objects.</summary>
        internal UnityEventBase CopyPersistent(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            Object Mapped(Object o) => o != null && map.TryGetValue(o, out var m) ? m : o;
            foreach (var p in persistent) copy.persistent.Add((Mapped(p.target), p.method, Mapped(p.argument)));
            return copy;
        }
        protected void Call(params object[] args)
        {
            foreach (var (target, method, argument) in persistent.ToList())
            {
                var m = target.GetType().GetMethod(method, argument == null ? Type.EmptyTypes : new[] { argument.GetType() });
                try { m.Invoke(target, argument == null ? null : new object[] { argument }); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            foreach (var l in listeners.ToList())
            {
                // A listener that throws is logged, and the remaining listeners still run; in
                // Unity the exception from a listener goes back to the caller of Invoke.
                try { l.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() => Call();
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => Call(arg0);
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Call(arg0, arg1);
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Call(arg0, arg1, arg2);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is ignored here; Unity's BaseEventData keeps it and answers
        /// selectedObject and currentInputModule from it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public bool dragging { get; set; }
        /// <summary>
        /// Both cameras have no setter and stay null in this stub; in Unity they come from the
        /// raycast that hit the pointer's target.
        /// </summary>
        public Camera enterEventCamera { get; }
        public Camera pressEventCamera { get; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnValidate() { }
        protected virtual void Reset() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        protected override void OnEnable() { current ??= this; }
        /// <summary>
        /// Disabling the current system sets current to null even when another system is still
        /// enabled; Unity instead falls back to the next enabled event system.
        /// </summary>
        protected override void OnDisable() { if (current == this) current = null; }
        /// <summary>As in Unity, the control that loses the selection is told (OnDeselect), then the one that gets it (OnSelect).</summary>
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selected == currentSelectedGameObject) return;
            var old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            // Handlers are called on every component found, enabled or not, and a nested call made
            // from inside a handler is not guarded; Unity's event execution skips disabled
            // components and inactive objects, and it refuses a selection change made during
            // another one.
            if (old != null) foreach (var h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(pointer);
            if (selected != null) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(pointer);
        }
        /// <summary>No pointer here: it is over nothing.</summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    public abstract class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule { }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    /// <summary>
    /// Only the handlers listed here exist, so entries for Scroll, Deselect, Submit, Cancel, Move,
    /// UpdateSelected or InitializePotentialDrag never fire; Unity's EventTrigger raises all of
    /// them.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, ISelectHandler
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers { get; set; } = new List<Entry>();
        void Raise(EventTriggerType t, BaseEventData d) { foreach (var e in triggers.Where(e => e.eventID == t).ToList()) e.callback.Invoke(d); }
        public virtual void OnPointerClick(PointerEventData d) => Raise(EventTriggerType.PointerClick, d);
        public virtual void OnPointerDown(PointerEventData d) => Raise(EventTriggerType.PointerDown, d);
        public virtual void OnPointerUp(PointerEventData d) => Raise(EventTriggerType.PointerUp, d);
        public virtual void OnPointerEnter(PointerEventData d) => Raise(EventTriggerType.PointerEnter, d);
        public virtual void OnPointerExit(PointerEventData d) => Raise(EventTriggerType.PointerExit, d);
        public virtual void OnBeginDrag(PointerEventData d) => Raise(EventTriggerType.BeginDrag, d);
        public virtual void OnDrag(PointerEventData d) => Raise(EventTriggerType.Drag, d);
        public virtual void OnEndDrag(PointerEventData d) => Raise(EventTriggerType.EndDrag, d);
        public virtual void OnDrop(PointerEventData d) => Raise(EventTriggerType.Drop, d);
        public virtual void OnSelect(BaseEventData d) => Raise(EventTriggerType.Select, d);
    }
}
