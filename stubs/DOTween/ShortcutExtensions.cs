// Stand-in for DOTween's shortcut extensions (DG.Tweening, incl. its UI and sprite modules): tweens
// of a component's own values with the component as the tween's target, so DOTween.Kill(component)
// stops them and they stop when the component is destroyed.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Float shortcuts go through DOTween.To, while Vector3 ones add a TweenerCore directly,
    /// because this stub's DOTween.To has no Vector3 overload, unlike DOTween's; either way the
    /// target is set after the tween is already on the loop.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.position, x => target.position = x, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return FloatTween(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return FloatTween(target, () => target.color.a, x => target.color = WithAlpha(target.color, x), endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return FloatTween(target, () => target.color.a, x => target.color = WithAlpha(target.color, x), endValue, duration);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return FloatTween(target, () => target.value, x => target.value = x, endValue, duration);
        }

        private static Color WithAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        private static Tweener FloatTween(Object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tween = DOTween.To(getter, setter, endValue, duration);
            tween.target = target;
            return tween;
        }

        private static Tweener Vector3Tween(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            var tween = DOTween.Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped));
            tween.target = target;
            return tween;
        }
    }
}
