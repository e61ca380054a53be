// Stand-in for the Unity engine (MonoBehaviour, coroutines and the frame loop): Unity is the host and is not
// rebuilt here. Messages are found by name (private ones too) and called in Unity's order and conditions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        List<(string name, float time, float repeat)> invokes = new List<(string, float, float)>();

        public static void print(object message) => Debug.Log(message);

        // A clone gets lists of its own (a copied component would share the original's).
        internal void ResetLifecycle() { awoken = false; started = false; coroutines = new List<Coroutine>(); invokes = new List<(string, float, float)>(); }

        internal void OnHierarchyActivated()
        {
            if (!awoken) { awoken = true; EngineLoop.Send(this, "Awake"); }
            if (enabled && !destroyed && gameObject.activeInHierarchy) EngineLoop.Send(this, "OnEnable");
        }

        internal void OnHierarchyDeactivated()
        {
            if (enabled && awoken) EngineLoop.Send(this, "OnDisable");
            StopAllCoroutines();
        }

        internal void OnEnabledChanged(bool value)
        {
            if (!awoken || gameObject == null || !gameObject.activeInHierarchy) return;
            EngineLoop.Send(this, value ? "OnEnable" : "OnDisable");
        }

        internal void OnBehaviourDestroyed(bool wasActive)
        {
            if (destroyed) return;
            if (wasActive && enabled && awoken) EngineLoop.Send(this, "OnDisable");
            if (awoken) EngineLoop.Send(this, "OnDestroy");
            StopAllCoroutines();
            invokes.Clear();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return new Coroutine(this, routine) { done = true };
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineLoop.FindMethod(GetType(), methodName);
            var co = StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
            co.methodName = methodName;
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.Where(c => c.routine == routine).ToList()) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.Where(c => c.methodName == methodName).ToList()) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToList()) c.Stop(); coroutines.Clear(); }

        public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time, -1f));
        public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add((methodName, Time.time + time, repeatRate));
        public void CancelInvoke() => invokes.Clear();
        public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.name == methodName);
        public bool IsInvoking() => invokes.Count > 0;
        public bool IsInvoking(string methodName) => invokes.Any(i => i.name == methodName);

        internal void RunInvokes()
        {
            for (int i = 0; i < invokes.Count; i++)
            {
                var inv = invokes[i];
                if (inv.time > Time.time) continue;
                if (inv.repeat >= 0) invokes[i] = (inv.name, inv.time + Math.Max(inv.repeat, 0.0001f), inv.repeat);
                else invokes.RemoveAt(i--);
                EngineLoop.Send(this, inv.name);
                if (destroyed) return;
            }
        }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 in this stub, which jumps straight to 1 when the operation finishes, where
        /// Unity reports values in between while the operation runs.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        internal Action<AsyncOperation> completedHandlers;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else completedHandlers += value; }
            remove { completedHandlers -= value; }
        }
        internal void Finish() { isDone = true; completedHandlers?.Invoke(this); completedHandlers = null; }
    }

    /// <summary>A running coroutine: it resumes once a frame, when what it yielded is over.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal string methodName;
        internal bool done;
        object waitFor;
        float waitUntilTime;
        internal bool endOfFrame;
        internal int lastStepFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Stop() { done = true; owner.coroutines.Remove(this); if (waitFor is Coroutine inner && inner.owner == owner) inner.Stop(); }

        bool Waiting()
        {
            switch (waitFor)
            {
                case null: return false;
                case WaitForSeconds _: return Time.time < waitUntilTime;
                case Coroutine c: return !c.done;
                case AsyncOperation op: return !op.isDone;
                case CustomYieldInstruction cy: return cy.keepWaiting;
                default: return false;
            }
        }

        /// <summary>Resumes the routine if what it waits for is over; returns false once it has ended.</summary>
        internal bool Step()
        {
            if (done) return false;
            if (Waiting()) return true;
            waitFor = null; endOfFrame = false;
            lastStepFrame = EngineLoop.FrameCount;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || owner.destroyed) { done = true; owner.coroutines.Remove(this); return false; }
            var cur = routine.Current;
            switch (cur)
            {
                case WaitForSeconds w: waitFor = w; waitUntilTime = Time.time + w.seconds; break;
                case WaitForEndOfFrame _: endOfFrame = true; break;
                case Coroutine c: waitFor = c; break;
                case CustomYieldInstruction cy: waitFor = cy; break;
                case IEnumerator nested:
                    var inner = new Coroutine(owner, nested);
                    owner.coroutines.Add(inner);
                    inner.Step();
                    waitFor = inner;
                    break;
                case AsyncOperation op: waitFor = op; break;
                default: waitFor = null; break;
            }
            return true;
        }
    }

    /// <summary>
    /// The frame loop of this stand-in: the host (the player, or a test) calls <see cref="Frame"/> to run one frame:
    /// Start of new behaviours, Update, coroutines and Invoke, LateUpdate, end-of-frame coroutines, destruction,
    /// and a pending scene load.
    /// </summary>
    public static class EngineLoop
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Queue<Action> mainThread = new Queue<Action>();
        static readonly MainThreadContext context = new MainThreadContext();

        sealed class MainThreadContext : System.Threading.SynchronizationContext
        {
            public override void Post(System.Threading.SendOrPostCallback d, object state) { lock (mainThread) mainThread.Enqueue(() => d(state)); }
        }

        public static bool QuitRequested { get; internal set; }
        public static int FrameCount { get; private set; }

        internal static void Register(MonoBehaviour mb) => behaviours.Add(mb);
        internal static void ScheduleDestroy(Object obj, float t) => toDestroy.Add((obj, Time.time + t));

        /// <summary>Runs an action on the frame loop's thread before the next frame's updates.</summary>
        public static void Post(Action action) { lock (mainThread) mainThread.Enqueue(action); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == name && x.GetParameters().All(p => p.IsOptional) && !x.IsGenericMethodDefinition)
                        ?? t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition);
                methods[(type, name)] = m;
                return m;
            }
        }

        /// <summary>Calls a message of a behaviour by name; one that returns IEnumerator runs as a coroutine.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            var m = FindMethod(mb.GetType(), message);
            if (m == null) return;
            try
            {
                // A message that takes parameters gets their defaults here (false, 0 or null, or
                // the declared default), where Unity passes the real value to messages such as
                // OnApplicationFocus(bool).
                var args = m.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
                var result = m.Invoke(mb, args);
                if (result is IEnumerator e && mb.gameObject != null && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy;

        /// <summary>
        /// Every frame advances time by a fixed 1/60 second here, whatever time really passed,
        /// where Unity measures the real time between frames.
        /// </summary>
        public static void Frame() => Frame(1f / 60f);

        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            FrameCount++;
            Input.NextFrame();
            // As in Unity, what an await hands back to the main thread runs there, at the next frame.
            if (System.Threading.SynchronizationContext.Current != context) System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            for (;;)
            {
                Action a; lock (mainThread) { if (mainThread.Count == 0) break; a = mainThread.Dequeue(); }
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            behaviours.RemoveAll(b => b.destroyed);
            var snapshot = behaviours.ToList();
            foreach (var mb in snapshot) if (!mb.started && mb.awoken && Live(mb)) { mb.started = true; Send(mb, "Start"); }
            // Trigger checks run exactly once per frame here, where Unity steps physics on its
            // fixed timestep, which can be several times or not at all in one frame.
            Physics2DTriggers.Step();
            foreach (var mb in snapshot) if (mb.started && Live(mb)) Send(mb, "Update");
            foreach (var mb in snapshot)
            {
                if (mb.destroyed) continue;
                foreach (var co in mb.coroutines.ToList()) if (!co.endOfFrame && co.lastStepFrame < FrameCount) co.Step();
                mb.RunInvokes();
            }
            foreach (var mb in snapshot) if (mb.started && Live(mb)) Send(mb, "LateUpdate");
            foreach (var mb in snapshot) if (!mb.destroyed) foreach (var co in mb.coroutines.ToList()) if (co.endOfFrame) co.Step();
            foreach (var d in toDestroy.Where(d => d.time <= Time.time).ToList()) { toDestroy.Remove(d); Object.DestroyNow(d.obj); }
            SceneManagement.SceneManager.RunPendingLoad();
        }

        /// <summary>Sends OnApplicationQuit to every live behaviour, as Unity does when the player closes.</summary>
        public static void SendQuit()
        {
            foreach (var mb in behaviours.ToList()) if (!mb.destroyed && mb.awoken) Send(mb, "OnApplicationQuit");
        }

        /// <summary>Destroys every object and clears the loop: a fresh start for the next run in this process.</summary>
        public static void Reset()
        {
            foreach (var g in GameObject.all.ToList()) if (g.transform.parent == null) g.DestroyTree();
            behaviours.Clear(); toDestroy.Clear(); lock (mainThread) mainThread.Clear();
            Physics2DTriggers.Reset();
            QuitRequested = false;
            Input.Reset();
            Time.timeScale = 1;
            Application.ResetQuit();
            SceneManagement.SceneManager.Reset();
        }
    }
}
