// Stand-in for DOTween (DG.Tweening), which is not on any registry here: the calls that the game's
// scripts make. Tweens move their value linearly with Time.deltaTime, end exactly on the end
// value, then call OnComplete. They run from a hidden object of their own, as the library does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();

    public class Tweener
    {
        internal Object target;
        internal float duration;
        internal float elapsed;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal bool killed;

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public void Kill()
        {
            killed = true;
        }
    }

    public static class DOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();
        static GameObject runner;

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            Color start = getter();
            return Add(null, duration, t => setter(new Color(Lerp(start.r, endValue.r, t), Lerp(start.g, endValue.g, t), Lerp(start.b, endValue.b, t), Lerp(start.a, endValue.a, t))));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 start = getter();
            return Add(null, duration, t => setter(new Vector2(Lerp(start.x, endValue.x, t), Lerp(start.y, endValue.y, t))));
        }

        internal static float Lerp(float from, float to, float t)
        {
            // Progress is linear here, whereas real DOTween eases tweens with Ease.OutQuad by
            // default.
            return t >= 1f ? to : from + (to - from) * t;
        }

        internal static Tweener Add(Object target, float duration, Action<float> apply)
        {
            if (!runner)
            {
                runner = new GameObject("[DOTween]");
                runner.AddComponent<TweenRunner>();
                Object.DontDestroyOnLoad(runner);
            }
            Tweener tween = new Tweener { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tweener tween in tweens.ToList())
            {
                if (tween.killed || (tween.target is not null && !tween.target))
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += deltaTime;
                // A duration of zero or less completes on the first update, as a tween with no
                // duration does in DOTween.
                float t = tween.duration <= 0f ? 1f : Mathf.Min(1f, tween.elapsed / tween.duration);
                try
                {
                    tween.apply(t);
                    if (t >= 1f)
                    {
                        tweens.Remove(tween);
                        tween.onComplete?.Invoke();
                    }
                }
                catch (Exception e)
                {
                    tweens.Remove(tween);
                    Engine.Report(e);
                }
            }
        }
    }

    public class TweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.position.y;
            return DOTween.Add(target, duration, t => target.position = new Vector3(target.position.x, DOTween.Lerp(start, endValue, t), target.position.z));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.x;
            return DOTween.Add(target, duration, t => target.localPosition.x = DOTween.Lerp(start, endValue, t));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.Add(target, duration, t => target.localScale = new Vector3(DOTween.Lerp(start.x, endValue.x, t), DOTween.Lerp(start.y, endValue.y, t), DOTween.Lerp(start.z, endValue.z, t)));
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            float start = target.orthographicSize;
            return DOTween.Add(target, duration, t => target.orthographicSize = DOTween.Lerp(start, endValue, t));
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            float start = target.color.a;
            return DOTween.Add(target, duration, t => target.color.a = DOTween.Lerp(start, endValue, t));
        }
    }
}
