// Stand-in for DOTween (DG.Tweening), a third-party Unity asset that no registry serves: written from its callers in
// src/. Tweens run on the frame loop: each moves its value over its duration and sets the end value on a later frame,
// then runs its callbacks; a sequence runs its steps, intervals and callbacks in order.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, InElastic, OutElastic, InOutElastic, Flash }
    public enum LoopType { Restart, Yoyo, Incremental }
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    namespace Core
    {
        public delegate T DOGetter<out T>();
        public delegate void DOSetter<in T>(T pNewValue);
    }

    public abstract class Tween
    {
        internal float elapsed, delayValue, durationValue;
        internal bool started, playing = true, completed, killed, autoKill = true, ownedBySequence;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onStart, onUpdate, onKill, onStepComplete;
        public object target { get; set; }
        public float timeScale { get; set; } = 1;
        public bool isBackwards { get; private set; }

        protected Tween() { DOTween.Add(this); }

        /// <summary>
        /// With infinite loops (-1) this stub gives one loop's duration, whereas DOTween gives
        /// infinity when includeLoops is true.
        /// </summary>
        public float Duration(bool includeLoops = true) => durationValue * (includeLoops && loops > 0 ? loops : 1);
        /// <summary>
        /// The includeLoops argument is ignored here, and the value counts the delay and drops by
        /// one duration at each loop; DOTween's Elapsed excludes delays and, with false, gives only
        /// the time within the current loop.
        /// </summary>
        public float Elapsed(bool includeLoops = true) => elapsed;
        public bool IsPlaying() => playing && !completed && !killed;
        public bool IsActive() => !killed;

        /// <summary>Moves the tween to time t of one loop (0..duration).</summary>
        internal abstract void Apply(float t);
        internal virtual void Begin() { }

        internal bool Advance(float dt)
        {
            if (killed || completed || !playing) return false;
            if (target is UnityEngine.Object o && o == null) { Kill(); return false; }
            elapsed += dt * timeScale;
            if (elapsed < delayValue) return true;
            if (!started) { started = true; Begin(); onStart?.Invoke(); }
            float t = elapsed - delayValue;
            while (true)
            {
                if (t < durationValue) { Apply(isBackwards ? durationValue - t : t); onUpdate?.Invoke(); return true; }
                Apply(isBackwards ? 0 : durationValue); onUpdate?.Invoke();
                loopsDone++; onStepComplete?.Invoke();
                if (loops >= 0 && loopsDone >= loops) break;
                t -= durationValue; elapsed -= durationValue;
                // Only Yoyo changes anything in this stub: Incremental plays like Restart, whereas
                // DOTween adds the whole change again on each loop.
                if (loopType == LoopType.Yoyo) isBackwards = !isBackwards;
                if (durationValue <= 0) break;
            }
            completed = true;
            onComplete?.Invoke();
            if (autoKill && !ownedBySequence) Kill();
            return false;
        }

        internal void DoPlay() { if (!killed) playing = true; }
        internal void DoPause() => playing = false;
        public void Restart() { elapsed = 0; loopsDone = 0; completed = false; isBackwards = false; Apply(0); playing = true; }
        /// <summary>
        /// With infinite loops, Duration() is one loop here, so Advance runs just past the end of
        /// one loop, fires the step callback and carries on at the start of the next loop;
        /// DOTween's Complete has no effect on tweens with infinite loops.
        /// </summary>
        public void Complete() { if (killed || completed) return; elapsed = delayValue + Duration(); Advance(0); }
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Complete();
            killed = true; playing = false;
            onKill?.Invoke();
            DOTween.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly Action<float> applyEased;
        readonly Action capture;
        internal Tweener(Action capture, Action<float> apply, float duration) { this.capture = capture; applyEased = apply; durationValue = duration; }
        internal override void Begin() => capture?.Invoke();
        internal override void Apply(float t) => applyEased(durationValue <= 0 ? 1 : Easing.Evaluate(ease, t / durationValue));
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> steps = new List<(float, Tween, TweenCallback)>();
        float lastStart;
        readonly HashSet<int> firedCallbacks = new HashSet<int>();
        float lastApplied = -1;

        internal Sequence() { ease = Ease.Linear; }

        void Own(Tween t) { t.ownedBySequence = true; DOTween.Remove(t); }
        public Sequence Append(Tween t) { Own(t); lastStart = durationValue; steps.Add((durationValue, t, null)); durationValue += t.Duration() + t.delayValue; return this; }
        /// <summary>
        /// Join here lines up with the start of the last Append only, whereas DOTween joins at the
        /// position of the last tween, interval or callback added, including ones added by Insert.
        /// </summary>
        public Sequence Join(Tween t) { Own(t); steps.Add((lastStart, t, null)); durationValue = Mathf.Max(durationValue, lastStart + t.Duration() + t.delayValue); return this; }
        public Sequence Insert(float atPosition, Tween t) { Own(t); steps.Add((atPosition, t, null)); durationValue = Mathf.Max(durationValue, atPosition + t.Duration() + t.delayValue); return this; }
        public Sequence AppendInterval(float interval) { durationValue += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { steps.Add((durationValue, null, callback)); return this; }

        /// <summary>Steps run in the order of their start time; a callback runs once the sequence has reached it.</summary>
        internal override void Apply(float t)
        {
            if (t < lastApplied) { firedCallbacks.Clear(); foreach (var s in steps.Where(s => s.tween != null)) { s.tween.started = false; } }
            lastApplied = t;
            var order = steps.Select((s, i) => (s, i)).OrderBy(x => x.s.at).ToList();
            foreach (var (s, i) in order)
            {
                if (s.at > t && !(t >= durationValue && s.at <= durationValue)) continue;
                if (s.callback != null) { if (firedCallbacks.Add(i)) s.callback(); continue; }
                var tw = s.tween;
                if (tw.killed) continue;
                if (!tw.started) { tw.started = true; tw.Begin(); tw.onStart?.Invoke(); }
                var local = Mathf.Min(t - s.at - tw.delayValue, tw.durationValue);
                if (local < 0) continue;
                tw.Apply(local);
                tw.onUpdate?.Invoke();
                if (local >= tw.durationValue && !tw.completed) { tw.completed = true; tw.onComplete?.Invoke(); }
            }
        }
        internal override void Begin() { firedCallbacks.Clear(); lastApplied = -1; foreach (var s in steps.Where(s => s.tween != null)) { s.tween.started = false; s.tween.completed = false; } }
    }

    /// <summary>Runs the tweens on the frame loop, from a hidden object kept across scenes.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Step(Time.deltaTime);
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent runner;
        public static Ease defaultEaseType = Ease.OutQuad;

        internal static void Add(Tween t)
        {
            t.ease = t is Sequence ? Ease.Linear : defaultEaseType;
            if (runner == null)
            {
                // The runner is gone only when the engine was reset: the tweens of that run go with it.
                active.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            active.Add(t);
        }
        internal static void Remove(Tween t) => active.Remove(t);
        internal static void Step(float dt) { foreach (var t in active.ToList()) if (!t.ownedBySequence) t.Advance(dt); }

        public static Sequence Sequence() => new Sequence();
        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(() => from = getter(), k => setter(Mathf.LerpUnclamped(from, endValue, k)), duration);
        }
        /// <summary>A virtual tween: the setter gets the value moving from start to end.</summary>
        public static Tweener To(TweenCallback<float> setter, float startValue, float endValue, float duration)
            => new Tweener(null, k => setter(Mathf.LerpUnclamped(startValue, endValue, k)), duration);
        public static Tweener To(Core.DOGetter<int> getter, Core.DOSetter<int> setter, int endValue, float duration)
        {
            int from = 0;
            return new Tweener(() => from = getter(), k => setter((int)Math.Round(Mathf.LerpUnclamped(from, endValue, k))), duration);
        }
        public static Tweener To(Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return new Tweener(() => from = getter(), k => setter(Vector3.LerpUnclamped(from, endValue, k)), duration);
        }
        public static Tweener To(Core.DOGetter<Vector2> getter, Core.DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 from = default;
            return new Tweener(() => from = getter(), k => setter(Vector3.LerpUnclamped(from, endValue, k)), duration);
        }
        public static Tweener ToColor(Core.DOGetter<Color> getter, Core.DOSetter<Color> setter, Color endValue, float duration)
        {
            Color from = default;
            return new Tweener(() => from = getter(), k => setter(new Color(Mathf.LerpUnclamped(from.r, endValue.r, k), Mathf.LerpUnclamped(from.g, endValue.g, k), Mathf.LerpUnclamped(from.b, endValue.b, k), Mathf.LerpUnclamped(from.a, endValue.a, k))), duration);
        }
        public static int Kill(object targetOrId, bool complete = false)
        {
            // This stub has no ids, so only tweens whose target equals the argument are matched;
            // DOTween's Kill also matches ids.
            var list = active.Where(t => Equals(t.target, targetOrId)).ToList();
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }
        /// <summary>
        /// Init does nothing in this stub, and the hidden runner is made by the first tween
        /// instead; DOTween's Init sets up its settings and its component.
        /// </summary>
        public static void Init() { }
    }

    static class Easing
    {
        internal static float Evaluate(Ease e, float x)
        {
            x = Mathf.Clamp01(x);
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (e)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1 - Mathf.Cos(x * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(x * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * x) - 1) / 2;
                case Ease.InQuad: return x * x;
                case Ease.Unset: case Ease.OutQuad: return 1 - (1 - x) * (1 - x);
                case Ease.InOutQuad: return x < 0.5f ? 2 * x * x : 1 - Mathf.Pow(-2 * x + 2, 2) / 2;
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - x, 3);
                case Ease.InOutCubic: return x < 0.5f ? 4 * x * x * x : 1 - Mathf.Pow(-2 * x + 2, 3) / 2;
                case Ease.InBack: return c3 * x * x * x - c1 * x * x;
                case Ease.OutBack: return 1 + c3 * Mathf.Pow(x - 1, 3) + c1 * Mathf.Pow(x - 1, 2);
                case Ease.OutBounce: return Bounce(x);
                case Ease.InBounce: return 1 - Bounce(1 - x);
                // InOutBack, the three Elastic eases, InOutBounce and Flash fall back to linear in
                // this stub, unlike DOTween, which gives each its own curve.
                default: return x;
            }
        }
        static float Bounce(float x)
        {
            const float n = 7.5625f, d = 2.75f;
            if (x < 1 / d) return n * x * x;
            if (x < 2 / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
            if (x < 2.5 / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
            x -= 2.625f / d; return n * x * x + 0.984375f;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetAutoKill<T>(this T t) where T : Tween { t.autoKill = true; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delayValue = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T Play<T>(this T t) where T : Tween { t.DoPlay(); return t; }
        public static T Pause<T>(this T t) where T : Tween { t.DoPause(); return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Target(Tweener t, object target) { t.target = target; return t; }
        public static Tweener DOScale(this Transform target, float endValue, float duration) => DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => Target(DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration), target);
        /// <summary>
        /// The snapping argument is ignored by every shortcut in this stub; in DOTween, true rounds
        /// the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) => Target(DOTween.To(() => target.position, v => target.position = v, endValue, duration), target);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) => Target(DOTween.To(() => target.position.x, v => target.position = new Vector3(v, target.position.y, target.position.z), endValue, duration), target);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) => Target(DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration), target);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) => Target(DOTween.To(() => target.localPosition.x, v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, duration), target);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) => Target(DOTween.To(() => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration), target);
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) => Target(DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration), target);
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) => Target(DOTween.To(() => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, duration), target);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) => Target(DOTween.To(() => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration), target);
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) => Target(DOTween.ToColor(() => target.color, v => target.color = v, endValue, duration), target);
        public static Tweener DOFade(this Graphic target, float endValue, float duration) => Target(DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration), target);
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) => Target(DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration), target);
        public static Tweener DOFade(this AudioSource target, float endValue, float duration) => Target(DOTween.To(() => target.volume, a => target.volume = a, endValue, duration), target);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) => Target(DOTween.To(() => target.fillAmount, v => target.fillAmount = v, endValue, duration), target);
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) => Target(DOTween.To(() => target.value, v => target.value = v, endValue, duration), target);
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) => Target(DOTween.To(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration), target);
    }
}
