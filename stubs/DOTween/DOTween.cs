// Stand-in for the DOTween plugin (DG.Tweening): each tween runs on the engine's frame loop, moves
// its value from where it starts to the end over its duration (after its delay, with its ease),
// then calls OnComplete.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only four eases exist here, while DOTween's Ease has many more, such as InOutSine or
    /// OutBack.
    /// </summary>
    public enum Ease { Unset, Linear, InQuart, OutQuart }

    public class Tween
    {
        internal float duration_;
        internal float delay_;
        internal float elapsed_;
        internal bool killed_;
        internal bool complete_;
        internal Ease ease_ = Ease.Unset;
        internal object target_;
        internal Action<float> apply_;
        internal Action begin_;
        internal Action on_complete_;

        internal bool tick()
        {
            if (killed_)
                return false;
            if (target_ is UnityEngine.Object && (UnityEngine.Object)target_ == null)
                return false;
            elapsed_ += Time.deltaTime;
            float t = elapsed_ - delay_;
            if (t < 0f)
                return true;
            if (begin_ != null)
            {
                begin_();
                begin_ = null;
            }
            float p = duration_ <= 0f ? 1f : Mathf.Clamp01(t / duration_);
            apply_(eased(p));
            if (p < 1f)
                return true;
            complete_ = true;
            if (on_complete_ != null)
                on_complete_();
            return false;
        }

        float eased(float p)
        {
            switch (ease_)
            {
                case Ease.Linear: return p;
                case Ease.InQuart: return p * p * p * p;
                case Ease.OutQuart: return 1f - (1f - p) * (1f - p) * (1f - p) * (1f - p);
                default: return 1f - (1f - p) * (1f - p);  // DOTween's default: OutQuad
            }
        }

        public void Kill(bool complete = false)
        {
            if (complete && !complete_ && !killed_)
            {
                apply_(1f);
                if (on_complete_ != null)
                    on_complete_();
            }
            killed_ = true;
            DOTween.remove(this);
        }
    }

    public class Tweener : Tween { }

    /// <summary>The DOTween animation component set up in the editor; the game only finds and removes it.</summary>
    public class DOTweenAnimation : MonoBehaviour { }

    public static class DOTween
    {
        static readonly System.Collections.Generic.List<Tween> tweens_ = new System.Collections.Generic.List<Tween>();

        /// <summary>A tween of a float from what getter gives when it starts to endValue.</summary>
        internal static Tweener To(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            // In DOTween the public To takes a getter, setter, end value and duration and sets no
            // target, but this internal one records target, which DOTween.Kill and DOKill match
            // on.
            float from = 0f;
            return Run(target, () => from = getter(), p => setter(from + (endValue - from) * p), duration);
        }

        /// <summary>A tween that, when its delay is over, calls begin once and then apply with its eased progress (0 to 1).</summary>
        internal static Tweener Run(object target, Action begin, Action<float> apply, float duration)
        {
            Tweener tw = new Tweener { target_ = target, duration_ = duration, begin_ = begin, apply_ = apply };
            tweens_.Add(tw);
            Engine.AddTicker(() => { bool more = tw.tick(); if (!more) tweens_.Remove(tw); return more; });
            return tw;
        }

        internal static void remove(Tween tw) { tweens_.Remove(tw); }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tw in tweens_.FindAll(t => Equals(t.target_, targetOrId)))
            {
                tw.Kill(complete);
                ++count;
            }
            return count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease_ = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay_ = delay; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.on_complete_ = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            // All three axes start from localScale.x here, whereas DOTween's DOScale(float) tweens
            // each axis from its own current value to endValue.
            return DOTween.To(target, () => target.localScale.x, v => target.localScale = new Vector3(v, v, v), endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.position.x, v => { Vector3 p = target.position; p.x = v; target.position = p; }, endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Run(target, () => from = target.position, t => target.position = Vector3.Lerp(from, endValue, t), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.localPosition.y, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            Quaternion to = Quaternion.Euler(endValue);
            return DOTween.Run(target, () => from = target.rotation, t => target.rotation = t >= 1f ? to : slerp(from, to, t), duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        static Quaternion slerp(Quaternion a, Quaternion b, float t)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0f) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
            float wa = 1f - t, wb = t;
            if (dot < 0.9995f)
            {
                float theta = (float)Math.Acos(dot), sin = (float)Math.Sin(theta);
                wa = (float)Math.Sin((1f - t) * theta) / sin;
                wb = (float)Math.Sin(t * theta) / sin;
            }
            return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
        }
    }
}

// `using DG.Tweening.Plugins;` names this namespace; nothing in it is used.
namespace DG.Tweening.Plugins { internal static class NamespaceMarker { } }
