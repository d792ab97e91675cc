// Stands in for DOTween's shortcut and settings extensions: the DO* tweens on Unity objects, SetEase, OnComplete, DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            ToVector3(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
            ToFloat(t, () => t.position.x, x => { Vector3 p = t.position; p.x = x; t.position = p; }, endValue, duration);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            ToFloat(t, () => t.position.y, y => { Vector3 p = t.position; p.y = y; t.position = p; }, endValue, duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            ToVector3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            ToFloat(t, () => t.localPosition.x, x => { Vector3 p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            ToVector3(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Turns each axis the short way round to the end angles.</summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, duration, () =>
            {
                Vector3 start = t.localEulerAngles;
                Vector3 delta = new Vector3(DeltaAngle(start.x, endValue.x), DeltaAngle(start.y, endValue.y), DeltaAngle(start.z, endValue.z));
                return k => t.localEulerAngles = start + delta * k;
            });

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            ToVector3(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration) =>
            ToFloat(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), endValue, duration);

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            new Tweener(g, duration, () =>
            {
                Color s = g.color;
                return k => g.color = new Color(s.r + (endValue.r - s.r) * k, s.g + (endValue.g - s.g) * k, s.b + (endValue.b - s.b) * k, s.a + (endValue.a - s.a) * k);
            });

        public static Tweener DOFade(this Material m, float endValue, float duration) =>
            ToFloat(m, () => m.color.a, a => { Color c = m.color; c.a = a; m.color = c; }, endValue, duration);

        public static Tweener DOFloat(this Material m, float endValue, string property, float duration) =>
            ToFloat(m, () => m.GetFloat(property), v => m.SetFloat(property, v), endValue, duration);

        /// <summary>Kills the target's playing tweens (not those inside sequences); with complete, they jump to their end and fire OnComplete.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        private static Tweener ToFloat(object target, Func<float> get, Action<float> set, float end, float duration) =>
            new Tweener(target, duration, () =>
            {
                float start = get();
                return k => set(start + (end - start) * k);
            });

        private static Tweener ToVector3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            new Tweener(target, duration, () =>
            {
                Vector3 start = get();
                return k => set(start + (end - start) * k);
            });

        private static float DeltaAngle(float from, float to) => ((to - from) % 360f + 540f) % 360f - 180f;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.Ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }
    }
}
