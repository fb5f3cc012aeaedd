// Stand-in for the DOTween plug-in (DG.Tweening): not DOTween's code, only the members the game calls.
// Tweens run in the engine stand-in's frame loop and really change their target's value over time.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, independentUpdate, started, active = true;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal bool hasTarget;

        internal abstract void Begin();
        internal abstract void Apply(float easedTime, int loop);

        internal void Step(float dt)
        {
            if (!active) return;
            if (hasTarget && target == null) { active = false; return; }
            if (!started) { started = true; Begin(); }
            elapsed += dt;
            float total = loops < 0 ? float.PositiveInfinity : duration * loops;
            if (elapsed >= total) { Finish(); return; }
            int loop = duration > 0f ? (int)(elapsed / duration) : 0;
            float t = duration > 0f ? (elapsed - loop * duration) / duration : 1f;
            Apply(Eases.Evaluate(ease, loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - t : t), loop);
        }

        internal void Finish()
        {
            if (!active) return;
            if (!started) { started = true; Begin(); }
            active = false;
            int last = Math.Max(0, loops - 1);
            if (loops >= 0) Apply(loopType == LoopType.Yoyo && last % 2 == 1 ? 0f : 1f, last);
            onComplete?.Invoke();
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly Func<T1> getter;
        readonly Action<T1> setter;
        readonly Func<T1, T2, bool, T2> endFrom;
        readonly Func<T1, T2, float, int, T1> interpolate;
        T1 start; T2 end;
        internal TweenerCore(Func<T1> getter, Action<T1> setter, T2 end, float duration, Func<T1, T2, bool, T2> endFrom, Func<T1, T2, float, int, T1> interpolate)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.duration = duration; this.endFrom = endFrom; this.interpolate = interpolate;
            DOTween.Add(this);
        }
        internal override void Begin() { start = getter(); end = endFrom(start, end, relative); }
        internal override void Apply(float easedTime, int loop)
        {
            setter(interpolate(start, end, easedTime, loopType == LoopType.Incremental ? loop : 0));
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTween() { Engine.resetters.Add(tweens.Clear); }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            if (!Engine.updaters.Contains(Update)) Engine.updaters.Add(Update);
        }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                t.Step(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                if (!t.active) tweens.Remove(t);
            }
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(() => getter(), v => setter(v), endValue, duration, (s, e, r) => r ? s + e : e, (s, e, t, l) => s + (e - s) * (l + t));
        }
        /// <summary>
        /// relative is ignored for colour tweens in this stub, so SetRelative has no effect on
        /// them, unlike DOTween, which adds the end value to the start colour.
        /// </summary>
        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(() => getter(), v => setter(v), endValue, duration, (s, e, r) => e, LerpColor);
        }
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(() => getter(), v => setter(v), new Color(0, 0, 0, endValue), duration,
                (s, e, r) => new Color(s.r, s.g, s.b, e.a), LerpColor);
        }
        internal static Color LerpColor(Color s, Color e, float t, int l)
        {
            return new Color(s.r + (e.r - s.r) * t, s.g + (e.g - s.g) * t, s.b + (e.b - s.b) * t, s.a + (e.a - s.a) * t);
        }
        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration, Func<Vector3, Vector3, Vector3> endFrom = null)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, end, duration,
                (s, e, r) => { Vector3 v = endFrom != null ? endFrom(s, e) : e; return r ? s + v : v; },
                (s, e, x, l) => s + (e - s) * (l + x));
            t.target = target; t.hasTarget = true;
            return t;
        }
    }

    static class Eases
    {
        const float PI = (float)Math.PI;
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * PI / 2f);
                case Ease.OutSine: return (float)Math.Sin(t * PI / 2f);
                case Ease.InOutSine: return -((float)Math.Cos(PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: case Ease.Unset: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (float)Math.Pow(1f - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - (float)Math.Pow(1f - t, 4);
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1f - (float)Math.Pow(1f - t, 5);
                case Ease.InExpo: return t == 0f ? 0f : (float)Math.Pow(2, 10f * t - 10f);
                case Ease.OutExpo: return t == 1f ? 1f : 1f - (float)Math.Pow(2, -10f * t);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InBack: return 2.70158f * t * t * t - 1.70158f * t * t;
                case Ease.OutBack: return 1f + 2.70158f * (float)Math.Pow(t - 1f, 3) + 1.70158f * (float)Math.Pow(t - 1f, 2);
                case Ease.InElastic: return t == 0f || t == 1f ? t : -(float)Math.Pow(2, 10f * t - 10f) * (float)Math.Sin((t * 10f - 10.75f) * (2f * PI / 3f));
                case Ease.OutElastic: return t == 0f || t == 1f ? t : (float)Math.Pow(2, -10f * t) * (float)Math.Sin((t * 10f - 0.75f) * (2f * PI / 3f)) + 1f;
                case Ease.InOutElastic:
                    if (t == 0f || t == 1f) return t;
                    float c5 = 2f * PI / 4.5f;
                    return t < 0.5f ? -((float)Math.Pow(2, 20f * t - 10f) * (float)Math.Sin((20f * t - 11.125f) * c5)) / 2f
                                    : (float)Math.Pow(2, -20f * t + 10f) * (float)Math.Sin((20f * t - 11.125f) * c5) / 2f + 1f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                // InOutQuart, InOutQuint, InOutExpo, InOutCirc, InOutBack and InOutBounce fall
                // through to OutQuad here, unlike DOTween, which gives each its own curve.
                default: return 1f - (1f - t) * (1f - t);
            }
        }
        static float OutBounce(float t)
        {
            const float n1 = 7.5625f, d1 = 2.75f;
            if (t < 1f / d1) return n1 * t * t;
            if (t < 2f / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
            if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
            t -= 2.625f / d1; return n1 * t * t + 0.984375f;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t) { if (t.loops >= 0) t.Finish(); }
        public static void Kill(this Tween t, bool complete = false) { if (t == null) return; if (complete) t.Finish(); t.active = false; }
        public static bool IsActive(this Tween t) { return t.active; }
    }

    /// <summary>The shortcuts; one that moves a single axis sets only that axis, leaving the others as they are (DOTween's axis constraint).</summary>
    public static class ShortcutExtensions
    {
        static Vector3 Y(Vector3 v, float y) { v.y = y; return v; }
        /// <summary>
        /// snapping is ignored in all these move shortcuts, unlike DOTween, which rounds the values
        /// to whole numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { return DOTween.Vector(target, () => target.position, v => target.position = v, endValue, duration); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        { return DOTween.Vector(target, () => target.position, v => target.position = new Vector3(v.x, target.position.y, target.position.z), new Vector3(endValue, 0, 0), duration, (s, e) => new Vector3(e.x, s.y, s.z)); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { return DOTween.Vector(target, () => target.position, v => target.position = new Vector3(target.position.x, v.y, target.position.z), new Vector3(0, endValue, 0), duration, (s, e) => new Vector3(s.x, e.y, s.z)); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        { return DOTween.Vector(target, () => target.position, v => target.position = new Vector3(target.position.x, target.position.y, v.z), new Vector3(0, 0, endValue), duration, (s, e) => new Vector3(s.x, s.y, e.z)); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { return DOTween.Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        { return DOTween.Vector(target, () => target.localPosition, v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z), new Vector3(endValue, 0, 0), duration, (s, e) => new Vector3(e.x, s.y, s.z)); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { return DOTween.Vector(target, () => target.localPosition, v => target.localPosition = new Vector3(target.localPosition.x, v.y, target.localPosition.z), new Vector3(0, endValue, 0), duration, (s, e) => new Vector3(s.x, e.y, s.z)); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        { return DOTween.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        { return DOScale(target, new Vector3(endValue, endValue, endValue), duration); }
        /// <summary>
        /// mode is ignored here and Euler angles are blended directly, unlike DOTween, where
        /// RotateMode sets how the rotation travels.
        /// </summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(() => target.rotation, q => target.rotation = q, endValue, duration,
                (s, e, r) => r ? s.eulerAngles + e : e, (s, e, x, l) => Quaternion.Euler(s.eulerAngles + (e - s.eulerAngles) * x));
            t.target = target; t.hasTarget = true;
            return t;
        }
        static Tweener Punch(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(get, set, punch, duration, (s, e, r) => e,
                (s, e, x, l) => x >= 1f ? s : s + e * ((float)Math.Sin(x * Math.PI * Math.Max(1, vibrato)) * (1f - x)));
            t.target = target; t.hasTarget = true; t.ease = Ease.Linear;
            return t;
        }
        /// <summary>
        /// elasticity is ignored here, unlike DOTween, where it sets how far the punch swings back
        /// past the start.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        { return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato); }
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        { return Punch(target, () => target.localEulerAngles, v => target.localEulerAngles = v, punch, duration, vibrato); }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        { return Targeted(target, DOTween.To(() => target.color, c => target.color = c, endValue, duration)); }
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        { return Targeted(target, DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration)); }
        internal static TweenerCore<Color, Color, ColorOptions> Targeted(UnityEngine.Object target, TweenerCore<Color, Color, ColorOptions> t)
        { t.target = target; t.hasTarget = true; return t; }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        { return DOTweenModuleSprite.Targeted(target, DOTween.To(() => target.color, c => target.color = c, endValue, duration)); }
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        { return DOTweenModuleSprite.Targeted(target, DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration)); }
    }
}
