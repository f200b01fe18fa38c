// Small replacement for DOTween (DG.Tweening): a tween jumps to its end value at once and runs its OnComplete at once.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutBack }

    public enum LoopType { Yoyo }

    public class Tween
    {
        public Tween SetDelay(float delay) => this;
        public Tween SetEase(Ease ease) => this;
        public void Kill() { }

        public Tween OnComplete(TweenCallback action)
        {
            action();
            return this;
        }
    }

    public class Sequence : Tween
    {
        /// <summary>
        /// Append and Join drop the tween they are given and SetLoops is ignored, so a sequence
        /// holds nothing, unlike DOTween, where a sequence plays its parts and repeats.
        /// </summary>
        public Sequence Append(Tween t) => this;
        public Sequence Join(Tween t) => this;
        public Sequence SetLoops(int loops, LoopType loopType) => this;
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMoveX(this Transform t, float endValue, float duration)
        {
            t.position = t.position with { x = endValue };
            return new Tween();
        }

        public static Tween DOMoveY(this Transform t, float endValue, float duration)
        {
            t.position = t.position with { y = endValue };
            return new Tween();
        }

        public static Tween DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            t.localPosition = endValue;
            return new Tween();
        }

        public static Tween DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tween DOScale(this Transform t, Vector3 endValue, float duration)
        {
            t.localScale = endValue;
            return new Tween();
        }

        // A punch ends where it began.
        public static Tween DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato) => new Tween();
        public static Tween DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato) => new Tween();

        public static Tween DOFade(this TextMeshProUGUI label, float endValue, float duration)
        {
            label.color = label.color with { a = endValue };
            return new Tween();
        }

        public static Tween DOColor(this TextMeshProUGUI label, Color endValue, float duration)
        {
            label.color = endValue;
            return new Tween();
        }

        public static Tween DOFloat(this Material material, float endValue, string property, float duration)
        {
            material.SetFloat(property, endValue);
            return new Tween();
        }
    }
}
