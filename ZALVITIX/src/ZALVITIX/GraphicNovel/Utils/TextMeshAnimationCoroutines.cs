/*
 * Coroutines that animate UI text and layout: one reveals TextMesh Pro characters over time
 * through maxVisibleCharacters, the other eases a LayoutElement's preferred height toward a
 * target. Both advance by Time.deltaTime once per frame, snap to the final value when done, then
 * call the optional onFinish.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovel.Utils
{
    public static class TextMeshAnimationCoroutines
    {
        public static IEnumerator RevealCharacters(TMP_Text textComponent, float msPerCharacter, System.Action onFinish = null)
        {
            // Rebuilds the mesh first so characterCount reflects the current text.
            textComponent.ForceMeshUpdate();

            var textInfo = textComponent.textInfo;
            // With zero characters the loop never runs and onFinish fires at once.
            var totalVisibleCharacters = textInfo.characterCount; // Get # of Visible Character in text object
            var visibleCount = 0f;

            var totalDuration = (totalVisibleCharacters * msPerCharacter) / 1000;
            var elapsedTime = 0f;

            while (visibleCount < totalVisibleCharacters)
            {
                elapsedTime += Time.deltaTime;
                // Progress is time-based, so a slow frame reveals several characters at once; e.g.
                // 40 characters at 25 ms take 1 s, and 0.5 s in shows 20. If msPerCharacter is 0,
                // the division gives infinity, Clamp01 makes it 1, and all text shows on the first
                // frame.
                visibleCount = Mathf.Clamp01(elapsedTime / totalDuration) * totalVisibleCharacters;
                textComponent.maxVisibleCharacters = Mathf.CeilToInt(visibleCount); // Display current number of visible character

                yield return new WaitForEndOfFrame();
            }

            textComponent.maxVisibleCharacters = totalVisibleCharacters;
            if (onFinish != null)
                onFinish();
        }

        public static IEnumerator AnimateLayoutHeight(float targetHeight, LayoutElement layoutElement, float durationMs, System.Action onFinish = null)
        {
            var elapsedTime = 0f;
            var duration = durationMs / 1000; // using seconds for Time.deltaTime
            var startHeight = layoutElement.preferredHeight;
            // An already matching height skips the loop and only runs the final assignment and
            // callback.
            if (!Mathf.Approximately(layoutElement.preferredHeight, targetHeight))
            {
                while (elapsedTime < duration)
                {
                    // t stays below 1 inside the loop, so the exact target comes from the
                    // assignment after it.
                    var t = elapsedTime / duration;
                    t = AnimationCoroutines.GetTweenFunction(t, AnimationCoroutines.EasingFunction.EaseInOut);

                    // Interpolate between start and target heights smoothly
                    layoutElement.preferredHeight = Mathf.Lerp(startHeight, targetHeight, t);

                    elapsedTime += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }

            // Ensure the final height is exactly the target size
            layoutElement.preferredHeight = targetHeight;
            if (onFinish != null)
                onFinish();
        }
    }
}
