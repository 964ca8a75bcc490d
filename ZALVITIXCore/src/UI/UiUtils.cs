/*
 * Groups small UI helpers: a click component that raises a plain C# event, a wrapper that puts
 * text inside a TextMeshPro style tag, and static methods that attach that component, show or hide
 * a CanvasGroup now or after a wait, and set a RectTransform's edge insets relative to its
 * anchors.
 */
using System.Collections;
using UnityEngine;

namespace ZALVITIX.Core.UI
{
    public class OnPointerClickEvent : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        public event System.Action Clicked;

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData pointerEventData)
        {
            // Subscribers get no pointer data; with no subscribers the click is ignored.
            Clicked?.Invoke();
        }
    }
    public static class TextmeshProUtils
    {
        const string _styleOpen = "<style=";
        const string _styleClose = "</style>";
        public static string EncloseStringWithTMPStyle(string input, string style)
        {
            // For example, input "Hi" with style "H1" gives "<style=H1>Hi</style>"; the style name
            // goes in unquoted.
            return _styleOpen + style + ">" + input + _styleClose;
        }
    }

    public static class UiUtils
    {

        /// <summary>
        /// adds <see cref="OnPointerClickEvent"/> to the gameobject
        /// </summary>
        /// <param name="gameObject"></param>
        /// <returns></returns>
        public static OnPointerClickEvent AddOnPointerClickEventToObject(GameObject gameObject)
        {
            // A null object gives null instead of an exception, so callers must check the result.
            if (gameObject == null)
            {
                return null;
            }
            return gameObject.GetOrAddComponent<OnPointerClickEvent>();
        }

        public static IEnumerator ChangeCanvasGroupAfterDelay(CanvasGroup canvasGroup, int seconds, float alpha, bool interactable = false, bool blocksRaycasts = false)
        {

            // The delay is a whole number of seconds in scaled time, and nothing happens unless
            // the method runs as a coroutine; by default the group ends up neither interactable
            // nor blocking raycasts.
            yield return new WaitForSeconds(seconds);

            canvasGroup.alpha = alpha;
            canvasGroup.interactable = interactable;
            canvasGroup.blocksRaycasts = blocksRaycasts;
        }

        public static void SetCanvasGroupEnabled(CanvasGroup canvasGroup, bool isEnabled)
        {
            // Enabled means fully opaque, interactable and catching raycasts; disabled means fully
            // transparent and letting clicks pass through.
            canvasGroup.alpha = isEnabled ? 1 : 0;
            canvasGroup.interactable = isEnabled;
            canvasGroup.blocksRaycasts = isEnabled;
        }

        public static void DisableCanvasGroup(this CanvasGroup canvasGroup)
        {
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }

        public static void EnableCanvasGroup(this CanvasGroup canvasGroup)
        {
            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }

        /// <summary>
        /// Sets the rectangle.
        /// </summary>
        /// <param name="rectTransform">Rect transform.</param>
        /// <param name="left">Left.</param>
        /// <param name="top">Top.</param>
        /// <param name="right">Right.</param>
        /// <param name="bottom">Bottom.</param>
        public static void SetRect(RectTransform rectTransform, float left, float top, float right, float bottom)
        {
            // offsetMin is the lower-left corner and offsetMax the upper-right corner relative to
            // the anchors, so right and top are negated to make positive values inset inward; left
            // 10, top 20, right 30, bottom 40 gives offsetMin (10, 40) and offsetMax (-30, -20).
            rectTransform.offsetMin = new Vector2(left, bottom);
            rectTransform.offsetMax = new Vector2(-right, -top);
        }

        /// <summary>
        /// Sets the rect left.
        /// </summary>
        /// <param name="rectTransform">Rect transform.</param>
        /// <param name="left">Left.</param>
        public static void SetRectLeft(RectTransform rectTransform, float left)
        {
            // Only one component changes; the other is read back and kept.
            rectTransform.offsetMin = new Vector2(left, rectTransform.offsetMin.y);
        }

        /// <summary>
        /// Sets the rect bottom.
        /// </summary>
        /// <param name="rectTransform">Rect transform.</param>
        /// <param name="bottom">Bottom.</param>
        public static void SetRectBottom(RectTransform rectTransform, float bottom)
        {
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, bottom);
        }

        /// <summary>
        /// Sets the rect top.
        /// </summary>
        /// <param name="rectTransform">Rect transform.</param>
        /// <param name="top">Top.</param>
        public static void SetRectTop(RectTransform rectTransform, float top)
        {
            // Negated like in SetRect, so a positive top moves the upper edge down.
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, -top);
        }

        /// <summary>
        /// Sets the rect right.
        /// </summary>
        /// <param name="rectTransform">Rect transform.</param>
        /// <param name="right">Right.</param>
        public static void SetRectRight(RectTransform rectTransform, float right)
        {
            rectTransform.offsetMax = new Vector2(-right, rectTransform.offsetMax.y);
        }
    }
}
