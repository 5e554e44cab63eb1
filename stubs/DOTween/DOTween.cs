// Replacement for the DOTween tween library (not its code): tweens step each frame from a hidden updater behaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    // Member order matches the library's, as Lua passes these as numbers.
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween: after its delay it runs its loops of duration seconds, then completes.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative, autoKill = true, complete, killed;
        internal TweenCallback onComplete;
        // Built on the first step (start values are read then); takes how many "changes" to add to the start.
        internal Func<bool, Action<float>> startup;
        Action<float> apply;

        /// <summary>Steps the tween; true when it must be removed.</summary>
        internal bool Step(float dt)
        {
            if (killed) return true;
            if (complete) return false;
            if (target is UnityEngine.Object o && o == null) return true;
            elapsed += dt;
            if (elapsed < delay) return false;
            float t = elapsed - delay;
            int loop = duration > 0 ? (int)(t / duration) : int.MaxValue;
            if (loops != -1 && loop >= loops) return Finish();
            Goto(loop, duration > 0 ? t / duration - loop : 1f);
            return false;
        }

        void Goto(int loop, float f)
        {
            if (apply == null) apply = startup(isRelative);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1 - f;
            float e = DOTween.Evaluate(ease, f);
            apply(loopType == LoopType.Incremental ? loop + e : e);
        }

        internal bool Finish()
        {
            Goto(loops - 1, 1f);
            complete = true;
            try { onComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            return autoKill;
        }

        internal void Kill(bool complete)
        {
            if (killed) return;
            killed = true;
            if (complete && !this.complete && loops != -1)
                try { Finish(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Func<bool, Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            DOTween.Add(this);
        }
    }

    public class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent updater;

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new Tweener(null, duration, rel => { var s = getter(); var c = rel ? endValue : endValue - s; return p => setter(s + c * p); });
        }

        public static int KillAll(bool complete = false)
        {
            var all = tweens.ToArray();
            tweens.Clear();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        public static int Kill(object target, bool complete = false)
        {
            var hit = tweens.FindAll(t => t.target == target && !t.killed);
            tweens.RemoveAll(t => hit.Contains(t));
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }

        internal static void Add(Tween t)
        {
            if (updater == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                bool remove;
                try { remove = t.Step(dt); }
                catch (Exception) { remove = true; } // the target went away (the library's safe mode)
                if (remove) { t.killed = true; tweens.Remove(t); }
            }
        }

        internal static void Clear(DOTweenComponent from)
        {
            if (from == updater) tweens.Clear();
        }

        /// <summary>Eased position of fraction f (0..1); In/Out/InOut of each family from its "in" curve.</summary>
        internal static float Evaluate(Ease ease, float f)
        {
            f = f < 0 ? 0 : f > 1 ? 1 : f;
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            if (ease < Ease.InSine || ease > Ease.InOutBounce) return f;
            int family = (ease - Ease.InSine) / 3, kind = (ease - Ease.InSine) % 3;
            if (kind == 0) return In(family, f);
            if (kind == 1) return 1 - In(family, 1 - f);
            return f < 0.5f ? In(family, 2 * f) / 2 : 1 - In(family, 2 - 2 * f) / 2;
        }

        static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return (float)(1 - Math.Cos(t * Math.PI / 2));                 // Sine
                case 1: case 2: case 3: case 4: return (float)Math.Pow(t, family + 1);  // Quad, Cubic, Quart, Quint
                case 5: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));          // Expo
                case 6: return (float)(1 - Math.Sqrt(1 - t * t));                        // Circ
                case 7: return t == 0 || t == 1 ? t                                      // Elastic, period 0.3
                    : (float)(-Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
                case 8: return t * t * (2.70158f * t - 1.70158f);                        // Back, overshoot 1.70158
                default: return 1 - OutBounce(1 - t);                                     // Bounce
            }
        }

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }

    /// <summary>The hidden updater: steps every tween each frame by Time.deltaTime.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
        void OnDestroy() { DOTween.Clear(this); }
    }
}
