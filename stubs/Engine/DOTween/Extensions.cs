// Stand-in for DOTween's settings, sequence builders and shortcut extension methods (DG.Tweening).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // A Sequence has no ease in this stub, so SetEase on a sequence does nothing, whereas
            // DOTween eases a sequence's whole timeline.
            var tweener = t as Tweener;
            if (tweener != null) tweener.ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            t.delayLeft = delay;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        /// <summary>true: runs on unscaled time, so it runs while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>The target jumps to the given end value now and tweens back to its current value.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            t.MakeFrom();
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (t != null) s.Add(s.Duration, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (callback != null) s.Add(s.Duration, null, callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (t != null) s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (callback != null) s.Add(atPosition, null, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            t.playing = true;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float k) { return a + (b - a) * k; }
        static Vector2 Lerp(Vector2 a, Vector2 b, float k) { return a + (b - a) * k; }
        static float Lerp(float a, float b, float k) { return a + (b - a) * k; }
        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }
        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }
        static Vector2 Snap(Vector2 v, bool snapping) { return snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v; }

        static Tweener To<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T to, float duration, Func<T, T, float, T> lerp)
        {
            return TweenManager.Register(new TweenerCore<T>(target, get, set, to, duration, lerp));
        }

        static Tweener ToFloat(UnityEngine.Object target, Func<float> get, Action<float> set, float to, float duration, bool snapping)
        {
            return To(target, get, set, to, duration, (a, b, k) => Snap(Lerp(a, b, k), snapping));
        }

        // Transform

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(t, () => t.position, v => t.position = v, endValue, duration, (a, b, k) => Snap(Lerp(a, b, k), snapping));
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, (a, b, k) => Snap(Lerp(a, b, k), snapping));
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return ToFloat(t, () => t.localPosition.x, v => { Vector3 p = t.localPosition; p.x = v; t.localPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return ToFloat(t, () => t.localPosition.y, v => { Vector3 p = t.localPosition; p.y = v; t.localPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, () => t.localScale, v => t.localScale = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return ToFloat(t, () => t.localScale.x, v => { Vector3 s = t.localScale; s.x = v; t.localScale = s; }, endValue, duration, false);
        }

        /// <summary>Fast takes the shortest way to each angle; FastBeyond360 turns by the full difference.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, (a, b, k) =>
            {
                Vector3 d = b - a;
                if (mode == RotateMode.Fast) d = new Vector3(Shortest(d.x), Shortest(d.y), Shortest(d.z));
                return a + d * k;
            });
        }

        static float Shortest(float d)
        {
            d %= 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>Moves to endValue over duration, rising jumpPower above the straight path numJumps times.</summary>
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = numJumps < 1 ? 1 : numJumps;
            Tweener jump = To(t, () => t.position, v => t.position = v, endValue, duration, (a, b, k) =>
            {
                float f = k * jumps;
                f -= (float)Math.Floor(f);
                if (k >= 1f) f = 0f;
                Vector3 p = Lerp(a, b, k);
                p.y += jumpPower * 4f * f * (1f - f);
                return Snap(p, snapping);
            }).SetEase(Ease.Linear);
            return DOTween.Sequence().Append(jump);
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, (a, b, k) => Snap(Lerp(a, b, k), snapping));
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return ToFloat(t, () => t.anchoredPosition.y, v => { Vector2 p = t.anchoredPosition; p.y = v; t.anchoredPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return To(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration, (a, b, k) => Snap(Lerp(a, b, k), snapping));
        }

        // Fades

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return ToFloat(g, () => g.alpha, v => g.alpha = v, endValue, duration, false);
        }

        public static Tweener DOFade(this Image image, float endValue, float duration)
        {
            return ToFloat(image, () => image.color.a, v => { Color c = image.color; c.a = v; image.color = c; }, endValue, duration, false);
        }

        // Camera

        public static Tweener DOOrthoSize(this Camera camera, float endValue, float duration)
        {
            return ToFloat(camera, () => camera.orthographicSize, v => camera.orthographicSize = v, endValue, duration, false);
        }

        /// <summary>Shakes the camera's local position around where it is, fading out, and ends where it started.</summary>
        public static Tweener DOShakePosition(this Camera camera, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Transform t = camera.transform;
            Vector3 origin = Vector3.zero;
            // The randomness argument is ignored here: the shake follows a fixed pair of sine
            // waves in x and y at the given vibrato, with z unchanged, so every shake takes the
            // same path, unlike DOTween, which shakes in random directions.
            return To<float>(camera, () => { origin = t.localPosition; return 0f; }, k =>
            {
                if (k >= 1f) { t.localPosition = origin; return; }
                float amount = strength * (fadeOut ? 1f - k : 1f);
                double phase = k * vibrato * 2 * Math.PI;
                t.localPosition = origin + new Vector3((float)Math.Sin(phase), (float)Math.Sin(phase * 1.3), 0f) * amount;
            }, 1f, duration, Lerp).SetEase(Ease.Linear);
        }
    }
}
