// Stand-in for DOTween: tweens and sequences advanced on the player loop by a hidden runner.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float position;
        internal bool isPlaying = true;
        internal bool active = true;
        internal bool isComplete;
        internal bool nested;
        internal Func<float, float> ease;

        internal bool TargetGone
        {
            get
            {
                var obj = target as UnityEngine.Object;
                return !ReferenceEquals(obj, null) && obj == null;
            }
        }

        internal abstract void Render(float time);
    }

    public abstract class Tweener : Tween
    {
        private bool started;

        internal Tweener()
        {
            ease = t => -t * (t - 2f);
        }

        internal override void Render(float time)
        {
            if (TargetGone)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            Apply(ease(duration > 0f ? time / duration : 1f));
        }

        internal abstract void Startup();

        internal abstract void Apply(float eased);
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        private float lastStart;

        internal Sequence()
        {
            ease = t => t;
        }

        public Sequence Join(Tween t)
        {
            t.nested = true;
            items.Add(new KeyValuePair<float, Tween>(lastStart, t));
            duration = Math.Max(duration, lastStart + t.duration);
            return this;
        }

        internal override void Render(float time)
        {
            float at = duration > 0f ? ease(time / duration) * duration : 0f;
            foreach (var item in items)
            {
                if (at >= item.Key)
                {
                    item.Value.position = Math.Min(at - item.Key, item.Value.duration);
                    item.Value.Render(item.Value.position);
                }
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent runner;

        internal static DOTweenComponent Runner
        {
            get
            {
                if (runner == null)
                {
                    var go = new GameObject("[DOTween]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    runner = go.AddComponent<DOTweenComponent>();
                }
                return runner;
            }
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int, int, NoOptions>(null, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t)));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (Runner != null)
            {
                tweens.Add(tween);
            }
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.active || tween.nested)
                {
                    tweens.Remove(tween);
                    continue;
                }
                if (!tween.isPlaying)
                {
                    continue;
                }
                if (tween.TargetGone)
                {
                    Kill(tween);
                    continue;
                }
                tween.position = Math.Min(tween.position + deltaTime, tween.duration);
                try
                {
                    tween.Render(tween.position);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: tween killed after an error in its setter: " + e.Message);
                    Kill(tween);
                    continue;
                }
                if (tween.position >= tween.duration)
                {
                    tween.isComplete = true;
                    Kill(tween);
                }
            }
        }

        private static void Kill(Tween tween)
        {
            tween.active = false;
            tween.isPlaying = false;
            tweens.Remove(tween);
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active)
            {
                t.isPlaying = true;
            }
            return t;
        }

        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            if (!t.active)
            {
                return null;
            }
            return DOTween.Runner.StartCoroutine(WaitFor(t));
        }

        private static IEnumerator WaitFor(Tween t)
        {
            while (t.active && !t.isComplete)
            {
                yield return null;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (animCurve != null)
            {
                t.ease = animCurve.Evaluate;
            }
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localScale, x => target.localScale = x, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float, float, FloatOptions>(target, () => target.alpha, x => target.alpha = x, endValue, duration, (a, b, t) => a + (b - a) * t));
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }
}
