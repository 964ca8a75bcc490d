// Stand-in for DOTween (outside code): the shortcut tweens on components (fades, text, transform).
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tween Float(Object target, float duration, System.Func<float> get, System.Action<float> set, float to)
        {
            float from = 0f;
            return new Tween(target, duration, () => from = get(), t => set(from + (to - from) * t));
        }

        private static Tween Vector(Object target, float duration, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 to)
        {
            var from = Vector3.zero;
            return new Tween(target, duration, () => from = get(), t => set(Vector3.LerpUnclamped(from, to, t)));
        }

        public static Tween DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, duration, () => target.color.a, a =>
            {
                var c = target.color;
                c.a = a;
                target.color = c;
            }, endValue);
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, duration, () => target.alpha, a => target.alpha = a, endValue);
        }

        /// <summary>Types the text out from empty to endValue; rich-text tags appear whole.</summary>
        public static Tween DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            // This stub starts from an empty text whatever the Text shows now, unlike DOTween,
            // whose DOText changes the current text into endValue; it also takes no scramble mode.
            endValue = endValue ?? "";
            int total = richTextEnabled ? TextReveal.VisibleLength(endValue) : endValue.Length;
            return new Tween(target, duration, null, t =>
            {
                int shown = Mathf.Clamp(Mathf.RoundToInt(total * t), 0, total);
                target.text = richTextEnabled ? TextReveal.Prefix(endValue, shown) : endValue.Substring(0, shown);
            });
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }
    }

    internal static class TextReveal
    {
        public static int VisibleLength(string s)
        {
            int n = 0;
            for (int i = 0; i < s.Length; i++)
            {
                int close = s[i] == '<' ? s.IndexOf('>', i) : -1;
                if (close > i) i = close;
                else n++;
            }
            return n;
        }

        /// <summary>The first count visible characters of s, with the tags among them.</summary>
        public static string Prefix(string s, int count)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                int close = s[i] == '<' ? s.IndexOf('>', i) : -1;
                if (close > i)
                {
                    sb.Append(s, i, close - i + 1);
                    i = close;
                    continue;
                }
                if (count-- <= 0) break;
                sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
