// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component): Unity is the host and is not
// rebuilt here; this keeps the object tree, components and their lifecycle so that src/ runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(b, null)) return a.destroyed;
            if (ReferenceEquals(a, null)) return b.destroyed;
            return false;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        // Instantiation: clones a GameObject with its children and components; references inside the copy point at the copy.
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        /// <summary>
        /// worldPositionStays is passed on, but Clone never uses it. The copy therefore always
        /// keeps the original's local position, rotation and scale under the new parent, whereas
        /// Unity keeps the world pose when the flag is true.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Clone has already run Awake and OnEnable on the copy before position and rotation
            // are set here. Unity places the instance before those messages, but in this stub they
            // see the original's pose.
            var copy = (T)Clone(original, null, false);
            var t = TransformOf(copy); if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = (T)Clone(original, parent, false);
            var t = TransformOf(copy); if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static Object Instantiate(Object original) => Clone(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Instantiate<Object>(original, position, rotation);

        static Transform TransformOf(Object o) => o is GameObject g ? g.transform : (o as Component)?.transform;

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return GameObject.CloneTree(go, parent);
            if (original is Component c) { var copy = GameObject.CloneTree(c.gameObject, parent); return copy.GetComponent(c.GetType()); }
            // MemberwiseClone also copies instanceId and destroyed, so such a copy has the same
            // hash code as the original; in Unity a clone gets its own instance ID.
            var other = (Object)original.MemberwiseClone();
            other.name = original.name + "(Clone)";
            return other;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyNow(obj);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyNow(obj);

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj)) return;
            // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
            // destroy a Transform component and leaves the object in place.
            if (obj is GameObject g) g.DestroyTree();
            else if (obj is Transform tr) tr.gameObject.DestroyTree();
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }

        /// <summary>Keeps a root object across scene loads; as in Unity, an object that has a parent is not kept.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var t = TransformOf(target);
            if (t == null) return;
            if (t.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            t.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => FindObjectsOfType(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false).ToArray();
        static IEnumerable<Object> FindObjectsOfType(Type type, bool includeInactive)
        {
            foreach (var g in GameObject.all.ToList())
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        bool activeSelfValue = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            var tr = components.Any(t => t == typeof(RectTransform)) ? new RectTransform() : new Transform();
            AttachTransform(tr);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        void AttachTransform(Transform tr)
        {
            tr.gameObject = this;
            components.Insert(0, tr);
            transform = tr;
        }

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is accepted as a tag, and FindGameObjectsWithTag gives an empty array for an
        /// unknown one, whereas Unity throws for a tag that is not defined in the project's tag
        /// list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Every object reports whichever scene is active at the time of the call, unlike Unity,
        /// where an object stays in the scene it belongs to, including objects kept by
        /// DontDestroyOnLoad.
        /// </summary>
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();
        public bool activeSelf => activeSelfValue;
        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), activeSelf or activeInHierarchy.")]
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool nowActive = activeInHierarchy;
            if (!wasActive && nowActive) Activated();
            else if (wasActive && !nowActive) Deactivated();
        }

        // Runs Awake/OnEnable for the behaviours of this object and its children that have just come alive.
        // A child switched on or off by a behaviour's OnEnable/OnDisable here has had its own messages: as in Unity,
        // only the children active before go on with this object.
        internal void Activated()
        {
            var children = transform.children.Where(c => c.gameObject.activeSelf).ToList();
            foreach (var c in components.ToList()) if (c is MonoBehaviour mb && !mb.destroyed) mb.OnHierarchyActivated();
            foreach (var child in children) if (child.gameObject.activeSelf) child.gameObject.Activated();
        }

        internal void Deactivated()
        {
            var children = transform.children.Where(c => c.gameObject.activeSelf).ToList();
            foreach (var c in components.ToList()) if (c is MonoBehaviour mb && !mb.destroyed) mb.OnHierarchyDeactivated();
            foreach (var child in children) if (child.gameObject.activeSelf) child.gameObject.Deactivated();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) { ReplaceTransform(new RectTransform()); return transform; }
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1 }) if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (c is MonoBehaviour mb) { EngineLoop.Register(mb); if (activeInHierarchy) mb.OnHierarchyActivated(); }
            return c;
        }

        void ReplaceTransform(RectTransform rt)
        {
            var old = transform;
            rt.CopyFrom(old);
            components.Remove(old);
            AttachTransform(rt);
            if (old.parent != null) { int i = old.parent.children.IndexOf(old); old.parent.children[i] = rt; }
            foreach (var ch in rt.children) ch.parentValue = rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type) => (Component)InChildren(type, false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        IEnumerable<object> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var child in transform.children.ToList())
                foreach (var c in child.gameObject.InChildren(type, includeInactive)) yield return c;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
            {
                var m = mb.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A method that no behaviour has is skipped silently, and the SendMessageOptions
                // overloads drop their options, whereas Unity logs an error under the default
                // RequireReceiver. Inactive objects also receive the call here, though Unity does
                // not send messages to them.
                if (m == null) continue;
                m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => SendMessage(methodName, value);
        public void BroadcastMessage(string methodName)
        {
            SendMessage(methodName);
            foreach (var child in transform.children.ToList()) child.gameObject.BroadcastMessage(methodName);
        }

        // Finds an active object by name, or by a path of names from a root.
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in all.Where(g => !g.destroyed && g.transform.parent == null && g.name == parts[0]))
                {
                    var t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return all.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();

        internal void DestroyTree()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyTree();
            foreach (var c in components.ToList())
            {
                if (c is MonoBehaviour mb) mb.OnBehaviourDestroyed(wasActive);
                c.destroyed = true;
            }
            destroyed = true;
            all.Remove(this);
            if (transform.parent != null) transform.parent.children.Remove(transform);
        }

        // Deep copy of a hierarchy: every GameObject and Component is copied, then references to originals are remapped.
        internal static GameObject CloneTree(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CopyNode(source, parent, map, true);
            foreach (var pair in map.ToList())
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            if (copy.activeInHierarchy) copy.Activated();
            return copy;
        }

        static GameObject CopyNode(GameObject src, Transform parent, Dictionary<Object, Object> map, bool top)
        {
            var g = new GameObject(top ? src.name + "(Clone)" : src.name) { tag = src.tag, layer = src.layer };
            g.activeSelfValue = src.activeSelfValue;
            if (src.transform is RectTransform) g.ReplaceTransform(new RectTransform());
            g.transform.CopyFrom(src.transform);
            g.transform.SetParent(parent, false);
            map[src] = g; map[src.transform] = g.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = c.CloneComponent();
                cc.gameObject = g;
                g.components.Add(cc);
                if (cc is MonoBehaviour mb) { mb.ResetLifecycle(); EngineLoop.Register(mb); }
                map[c] = cc;
            }
            var active = g.activeSelfValue; g.activeSelfValue = false;
            foreach (var child in src.transform.children) CopyNode(child.gameObject, g.transform, map, false);
            g.activeSelfValue = active;
            return g;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "<gameObject>k__BackingField") continue;
                    var v = f.GetValue(c);
                    if (v is Object o) { if (map.TryGetValue(o, out var n)) f.SetValue(c, n); }
                    else if (v is Events.UnityEventBase ev) f.SetValue(c, ev.CopyPersistent(map));
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out var n)) na.SetValue(n, i);
                        f.SetValue(c, na);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out var n) ? n : e);
                        f.SetValue(c, nl);
                    }
                }
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public override string name { get => gameObject?.name ?? base.name; set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObject.GetComponents(results);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => gameObject.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObject.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>() => gameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
        public void BroadcastMessage(string methodName) => gameObject.BroadcastMessage(methodName);

        /// <summary>
        /// MemberwiseClone copies every field, including private and non-serialized ones, and keeps
        /// the original's instanceId. Plain class instances and collections stay shared with the
        /// original unless Remap replaces them. Unity's clone copies only serialized data and gets
        /// a new instance ID.
        /// </summary>
        internal virtual Component CloneComponent() => (Component)MemberwiseClone();

        internal void DestroyComponent()
        {
            if (this is MonoBehaviour mb) mb.OnBehaviourDestroyed(gameObject.activeInHierarchy);
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour mb) mb.OnEnabledChanged(value);
            }
        }
        public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy;
    }
}
