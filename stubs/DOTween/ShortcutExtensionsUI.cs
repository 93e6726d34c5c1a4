// Stand-in for DOTween's shortcut extensions on UI and sprites (DOFade on Image, Text and SpriteRenderer,
// DOFillAmount on Image).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensionsUI
    {
        /// <summary>Tweens the alpha of the color.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Tweens the fill amount (kept within 0..1).</summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return TweenManager.Float(target, () => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration);
        }

        static Tweener Fade(object target, Core.DOGetter<Color> getter, Core.DOSetter<Color> setter, float endValue, float duration)
        {
            return TweenManager.Float(target, () => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration);
        }
    }
}
