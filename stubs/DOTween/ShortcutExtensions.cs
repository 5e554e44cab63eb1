// Replacement for the DOTween tween library (not its code): the Do* shortcuts and tween settings that callers use.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Vector3Tween(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return Vector3Tween(t, () => t.position, v => t.position = v, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return Vector3Tween(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        }

        public static Tweener DOAnchorPos3D(this RectTransform t, Vector3 endValue, float duration)
        {
            return Vector3Tween(t, () => t.anchoredPosition3D, v => t.anchoredPosition3D = v, endValue, duration);
        }

        /// <summary>Fast takes the short way to the end angles (the whole change when relative), FastBeyond360
        /// the full difference; the AxisAdd modes add endValue to the start rotation in world or local axes.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(t, duration, rel =>
            {
                Vector3 s = t.eulerAngles, c = endValue;
                Quaternion sr = t.rotation;
                if (mode == RotateMode.Fast && !rel) c = new Vector3(ShortestAngle(c.x - s.x), ShortestAngle(c.y - s.y), ShortestAngle(c.z - s.z));
                else if (mode == RotateMode.FastBeyond360 && !rel) c = endValue - s;
                return p =>
                {
                    var r = Quaternion.Euler(c * p);
                    t.rotation = mode == RotateMode.WorldAxisAdd ? r * sr : mode == RotateMode.LocalAxisAdd ? sr * r : Quaternion.Euler(s + c * p);
                };
            });
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return FloatTween(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return FloatTween(g, () => g.alpha, a => g.alpha = a, endValue, duration);
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return new Tweener(g, duration, rel => { var s = g.color; var c = rel ? endValue : endValue - s; return p => g.color = s + c * p; });
        }

        public static Tweener DOValue(this Slider s, float endValue, float duration)
        {
            return FloatTween(s, () => s.value, v => s.value = v, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image i, float endValue, float duration)
        {
            return FloatTween(i, () => i.fillAmount, v => i.fillAmount = v, endValue, duration);
        }

        /// <summary>Kills the tweens whose target is this component; with complete they first jump to their end.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        static Tweener Vector3Tween(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return new Tweener(target, duration, rel => { var s = get(); var c = rel ? end : end - s; return p => set(s + c * p); });
        }

        static Tweener FloatTween(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return new Tweener(target, duration, rel => { var s = get(); var c = rel ? end : end - s; return p => set(s + c * p); });
        }

        static float ShortestAngle(float d)
        {
            d %= 360;
            return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        /// <summary>-1 loops forever; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>The end value becomes start + end; only before the tween's first step.</summary>
        public static T SetRelative<T>(this T t) where T : Tween { t.isRelative = true; return t; }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
