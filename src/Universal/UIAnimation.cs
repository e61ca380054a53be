using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Universal.UIAnimation
{
    /// <summary>
    /// Whether a page comes onto the screen or leaves it.
    /// </summary>
    public enum UIAnimationEnum
    {
        Appear,
        Hide
    }

    /// <summary>
    /// Where a page comes from or goes to: the centre scales in or out, the sides slide by a screen
    /// width.
    /// </summary>
    public enum UIAnimationDirEnum
    {
        Center,
        Left,
        Right
    }

    /// <summary>
    /// One page animation. It starts on the next frame, so the callbacks, delay, mask and ease set
    /// right after PlayUIAnimation all apply. Appear activates the page before it moves in; Hide
    /// deactivates it once it is out, and puts its position and scale back.
    /// </summary>
    public class UIAnimationPlayer
    {
        public const float Duration = 0.3f;

        readonly Transform target;
        readonly UIAnimationEnum type;
        readonly UIAnimationDirEnum dir;
        readonly Sequence sequence;
        Action onStart, onComplete;
        Action<float> onUpdate;
        Color? maskColor;
        float maskFrom, maskTo = 0.5f;
        Image mask;

        internal UIAnimationPlayer(Transform target, UIAnimationEnum type, UIAnimationDirEnum dir)
        {
            this.target = target;
            this.type = type;
            this.dir = dir;
            Vector3 home = target.localPosition;
            Vector3 scale = target.localScale;
            float offset = Screen.width * (dir == UIAnimationDirEnum.Left ? -1 : 1);
            float progress = 0;

            sequence = DOTween.Sequence();
            sequence.SetEase(Ease.OutQuad);
            sequence.OnStart(() =>
            {
                if (type == UIAnimationEnum.Appear)
                {
                    target.gameObject.SetActive(true);
                    if (dir == UIAnimationDirEnum.Center) target.localScale = Vector3.zero;
                    else target.localPosition = home + new Vector3(offset, 0, 0);
                    ShowMask();
                }
                onStart?.Invoke();
            });
            Tween move;
            if (type == UIAnimationEnum.Appear)
                move = dir == UIAnimationDirEnum.Center ? (Tween)target.DOScale(scale, Duration) : target.DOLocalMove(home, Duration);
            else
                move = dir == UIAnimationDirEnum.Center ? (Tween)target.DOScale(Vector3.zero, Duration) : target.DOLocalMove(home + new Vector3(offset, 0, 0), Duration);
            sequence.Append(move);
            sequence.Join(DOTween.To(() => progress, p =>
            {
                progress = p;
                if (mask != null)
                {
                    var c = mask.color;
                    c.a = type == UIAnimationEnum.Appear ? Mathf.Lerp(maskFrom, maskTo, p) : Mathf.Lerp(c.a, 0, p);
                    mask.color = c;
                }
                onUpdate?.Invoke(p);
            }, 1f, Duration));
            sequence.OnComplete(() =>
            {
                if (type == UIAnimationEnum.Hide)
                {
                    target.gameObject.SetActive(false);
                    target.localPosition = home;
                    target.localScale = scale;
                    if (mask != null) UnityEngine.Object.Destroy(mask.gameObject);
                }
                onComplete?.Invoke();
            });
            if (type == UIAnimationEnum.Hide) mask = FindMask();
        }

        /// <summary>
        /// A full-screen image just behind the page, in the mask colour, that fades in with it.
        /// </summary>
        void ShowMask()
        {
            if (maskColor == null || target.parent == null) return;
            mask = FindMask();
            if (mask == null)
            {
                var go = new GameObject(target.name + "_UIMask", typeof(RectTransform));
                go.transform.SetParent(target.parent, false);
                ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
                mask = go.AddComponent<Image>();
            }
            mask.transform.SetSiblingIndex(Mathf.Max(0, target.GetSiblingIndex()));
            var c = maskColor.Value;
            c.a = maskFrom;
            mask.color = c;
        }

        Image FindMask() => target.parent == null ? null : target.parent.Find(target.name + "_UIMask")?.GetComponent<Image>();

        internal void SetStart(Action action) => onStart = action;
        internal void SetComplete(Action action) => onComplete = action;
        internal void SetEase(Ease ease) => sequence.SetEase(ease);
        internal void Kill() => sequence.Kill();

        public UIAnimationPlayer OnUIUpdate(Action<float> action)
        {
            onUpdate = action;
            return this;
        }

        public UIAnimationPlayer SetUIDelay(float delay)
        {
            sequence.SetDelay(delay);
            return this;
        }

        public UIAnimationPlayer SetMaskColor(Color color)
        {
            maskColor = color;
            return this;
        }

        public UIAnimationPlayer SetMaskAlphaIntervalValue(float from, float to)
        {
            maskFrom = from;
            maskTo = to;
            return this;
        }
    }

    /// <summary>
    /// Page animations over DOTween, as extensions of the page's Transform. The callbacks and the
    /// ease given through the Transform apply to the last animation played on it.
    /// </summary>
    public static class UIAnimation
    {
        static readonly Dictionary<Transform, UIAnimationPlayer> playing = new Dictionary<Transform, UIAnimationPlayer>();

        /// <summary>
        /// Starts the animation system afresh: animations still running are stopped and forgotten.
        /// </summary>
        public static void InitUDE()
        {
            foreach (var player in playing.Values)
                player.Kill();
            playing.Clear();
            DOTween.Init();
        }

        public static UIAnimationPlayer PlayUIAnimation(this Transform target, UIAnimationEnum type, UIAnimationDirEnum dir)
        {
            if (playing.TryGetValue(target, out var old))
                old.Kill();
            var player = new UIAnimationPlayer(target, type, dir);
            playing[target] = player;
            return player;
        }

        public static void OnUIStart(this Transform target, Action action)
        {
            if (playing.TryGetValue(target, out var player))
                player.SetStart(action);
        }

        public static void OnUIComplete(this Transform target, Action action)
        {
            if (playing.TryGetValue(target, out var player))
                player.SetComplete(action);
        }

        public static void SetUIEase(this Transform target, Ease ease)
        {
            if (playing.TryGetValue(target, out var player))
                player.SetEase(ease);
        }
    }
}
