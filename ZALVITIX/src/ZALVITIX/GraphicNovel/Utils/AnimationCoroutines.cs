/*
 * Drives Unity world positions, local scale, RectTransform offsets, material, sprite and UI image
 * colors, and CanvasGroup alpha from a start value to a target over time. Each routine is returned
 * as an IEnumerator, so a MonoBehaviour can run it with StartCoroutine. A routine captures its
 * start value and may wait a delay. Then, once per frame, it turns elapsed time into a fraction,
 * reshapes that fraction through GetTweenFunction, interpolates, and yields until the end of the
 * frame. After the loop it writes the exact target and invokes the optional onFinish callback. All
 * state lives in locals of the running coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovel.Utils
{
    public static class AnimationCoroutines
    {
        #region MoveToAsync
        /// <summary>
        /// Unlike the other routines, the duration is in seconds rather than milliseconds, and
        /// there is no delay. Both positions come from the caller, so an object that is not at
        /// startPosition jumps there on the first frame.
        /// </summary>
        public static IEnumerator MoveToAsync(
            GameObject go, 
            Vector3 startPosition, 
            Vector3 targetPosition, 
            float seconds, 
            EasingFunction tween = EasingFunction.EaseInOut, 
            Action onFinish = null)
        {
            float elapsedTime = 0f;

            // With seconds at zero or below, the loop never runs and the object is placed on the
            // target at once.
            while (elapsedTime < seconds)
            {
                // Example: 0.25 s elapsed of 1 s gives t = 0.25, which EaseInOut turns into
                // 2·0.25² = 0.125.
                float t = elapsedTime / seconds;

                //  Apply the tween function to t
                t = GetTweenFunction(t, tween);
                     
                // Vector3.Lerp clamps t to 0–1, so curves that leave that range (Back, Elastic)
                // are held at the ends here instead of passing the target.
                go.transform.position = Vector3.Lerp(startPosition, targetPosition, t);
                // Time.deltaTime follows Time.timeScale, so a time scale of zero stalls the
                // animation.
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // Inside the loop t stays below 1, so this final write is what puts the object exactly
            // on the target.
            go.transform.position  = targetPosition;

            onFinish?.Invoke();            
        }
        #endregion

        #region LerpLocalScale
        /// <summary>
        /// Duration and delay are in milliseconds and are converted to seconds below.
        /// </summary>
        public static IEnumerator LerpLocalScale(
            Transform transform,
            Vector3 targetScale, 
            float durationMs, 
            float delayMs = 0f, 
            EasingFunction tween = EasingFunction.EaseInOut, 
            Action onFinish = null)
        {
            float elapsedTime = 0f;
            var duration = durationMs / 1000f;
            // This is read when the coroutine first runs, before the delay, so scale changes made
            // elsewhere during the delay are overwritten once interpolation starts.
            var startScale = transform.localScale;

            yield return new WaitForSeconds(delayMs / 1000f);

            // A duration of zero skips the loop and snaps straight to targetScale after the delay.
            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                //  Apply the tween function to t
                t = GetTweenFunction(t, tween);

                transform.localScale = Vector3.Lerp(startScale, targetScale, t);
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();                
            }

            transform.localScale = targetScale;

            onFinish?.Invoke();
        }
        #endregion

        #region EasingFunction
        /// <summary>
        /// Selects the curve that GetTweenFunction applies to the time fraction. The Back and
        /// Elastic curves dip below 0 or rise above 1 between their end points.
        /// </summary>
        public enum EasingFunction
        {
            Linear,                // Linear easing
            EaseIn,                // Sine ease-in
            EaseOut,               // Sine ease-out
            EaseInOut,             // Quadratic ease-in-out
            EaseInCubic,           // Cubic ease-in
            EaseOutCubic,          // Cubic ease-out
            EaseInOutCubic,        // Cubic ease-in-out
            Exponential,           // Quadratic easing
            SmoothStep,            // Smooth step interpolation
            SmootherStep,          // Smoother step interpolation
            ElasticEaseIn,         // Elastic ease-in
            ElasticEaseOut,        // Elastic ease-out
            ElasticEaseInOut,      // Elastic ease-in-out
            BackEaseIn,            // Back ease-in
            BackEaseOut,           // Back ease-out
            BackEaseInOut,         // Back ease-in-out
            BounceEaseIn,          // Bounce ease-in
            BounceEaseOut,         // Bounce ease-out
            BounceEaseInOut        // Bounce ease-in-out
        }
        #endregion

        #region LerpRectTransformMinMax
        /// <summary>
        /// Left and bottom become offsetMin, while right and top are negated into offsetMax,
        /// because offsetMax is measured from the upper-right anchors. Example: left 10, top 20,
        /// right 30, bottom 40 give offsetMin (10, 40) and offsetMax (-30, -20).
        /// </summary>
        public static IEnumerator LerpRectTransformMinMax(
            RectTransform rectTransform,
            float left, 
            float top, 
            float right, 
            float bottom, 
            float durationMs,             
            float delayMs = 0f,
            EasingFunction tween = EasingFunction.EaseInOut, 
            Action onFinish = null)
        {
            float elapsedTime = 0f;
            var duration = durationMs / 1000f;
            var startoffsetMin = rectTransform.offsetMin;
            var startoffsetMax = rectTransform.offsetMax;
            var targetOffsetMin = new Vector2(left, bottom);
            var targetOffsetMax = new Vector2(-right, -top);

            // Start and target offsets are fixed before this wait, so changes made during the
            // delay are replaced.
            yield return new WaitForSeconds(delayMs / 1000f);

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                //  Apply the tween function to t
                t = GetTweenFunction(t, tween);

                rectTransform.offsetMin = Vector2.Lerp(startoffsetMin, targetOffsetMin, t);
                rectTransform.offsetMax = Vector2.Lerp(startoffsetMax, targetOffsetMax, t);

                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            rectTransform.offsetMin = targetOffsetMin;
            rectTransform.offsetMax = targetOffsetMax;

            onFinish?.Invoke();
        }
        #endregion

        #region ChangeColor Of Material
        /// <summary>
        /// The material object is changed in place, so every renderer that uses this same material
        /// shows the new color. The property is addressed by its string name on every read and
        /// write.
        /// </summary>
        public static IEnumerator ChangeColor(
            Material material, 
            string nameID, 
            Color targetColor, 
            float durationMs, 
            float delayMs = 0f,
            EasingFunction tween = EasingFunction.EaseInOut, 
            Action onFinish = null)
        {
            float elapsedTime = 0f;
            var duration = durationMs / 1000f;            
            var startColor = material.GetColor(nameID);

            yield return new WaitForSeconds(delayMs / 1000f);

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                //  Apply the tween function to t
                t = GetTweenFunction(t, tween);

                Color currentColor = Color.Lerp(startColor, targetColor, t);
                material.SetColor(nameID, currentColor);
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            material.SetColor(nameID, targetColor);

            onFinish?.Invoke();
        }
        #endregion

        #region ChangeColor SpriteRenderer
        /// <summary>
        /// Interpolates all four channels, alpha included, from the sprite's color at first run to
        /// targetColor.
        /// </summary>
        public static IEnumerator ChangeColor(
            SpriteRenderer spriteRenderer, 
            Color targetColor, 
            float durationMs, 
            float delayMs = 0f,
            EasingFunction tween = EasingFunction.EaseInOut, 
            Action onFinish = null)
        {
            float elapsedTime = 0f;
            var duration = durationMs / 1000f;            
            var startColor = spriteRenderer.color;
            Color currentColor = startColor;

            yield return new WaitForSeconds(delayMs / 1000f);

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                //  Apply the tween function to t
                t = GetTweenFunction(t, tween);

                currentColor = Color.Lerp(startColor, targetColor, t);
                spriteRenderer.color = currentColor;
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            spriteRenderer.color = targetColor;

            onFinish?.Invoke();
        }
        #endregion

        #region ChangeAlpha SpriteRenderer
        public static IEnumerator ChangeAlpha(
            SpriteRenderer spriteRenderer,
            float targetAlpha,
            float durationMs,
            float delayMs = 0f,
            EasingFunction tween = EasingFunction.EaseInOut,
            Action onFinish = null)
        {
            float elapsedTime = 0f;
            var duration = durationMs / 1000f;
            var color = spriteRenderer.color;
            var startAlpha = color.a;
            float currentAlpha = startAlpha;

            yield return new WaitForSeconds(delayMs / 1000f);

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                // Apply the tween function to t
                t = GetTweenFunction(t, tween);

                currentAlpha = Mathf.Lerp(startAlpha, targetAlpha, t);

                // The sprite color is read again each frame and only alpha is replaced, so RGB
                // changes made elsewhere during the fade are kept. Only the starting alpha is
                // captured once.
                color = spriteRenderer.color;
                color.a = currentAlpha;
                spriteRenderer.color = color;

                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            color = spriteRenderer.color;
            color.a = targetAlpha;
            spriteRenderer.color = color;

            onFinish?.Invoke();
        }
        #endregion

        #region ChangeColor Image
        public static IEnumerator ChangeColor(
            Image[] images, 
            Color targetColor, 
            float durationMs,
            float delayMs = 0f,
            EasingFunction tween = EasingFunction.EaseInOut, 
            Action onFinish = null)
        {
            // With a null or empty array, the coroutine ends at once: there is no delay, no color
            // change and no onFinish call.
            if (images != null && images.Length > 0)
            {
                float elapsedTime = 0f;
                var duration = durationMs / 1000f;
                // The first image's color is the start value for every image, so images that start
                // with other colors jump to it on the first frame.
                var startColor = images[0].color;
                Color currentColor = startColor;

                yield return new WaitForSeconds(delayMs / 1000f);

                while (elapsedTime < duration)
                {
                    float t = elapsedTime / duration;
                    //  Apply the tween function to t
                    t = GetTweenFunction(t, tween);

                    currentColor = Color.Lerp(startColor, targetColor, t);
                    foreach (var image in images)
                    {
                        image.color = currentColor;
                    }                    
                    elapsedTime += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }

                foreach (var image in images)
                {
                    image.color = targetColor;
                }                

                onFinish?.Invoke();
            }
        }
        #endregion

        #region FadeCanvasGroupAlpha
        /// <summary>
        /// Interpolates linearly, since this routine takes no easing parameter.
        /// </summary>
        public static IEnumerator FadeCanvasGroupAlpha(
            CanvasGroup canvasGroup,
            float targetAlpha,
            float durationMs,
            float delayMs = 0f,
            Action onFinish = null)
        {
            float elapsedTime = 0f;
            var duration = durationMs / 1000f;
            var startAlpha = canvasGroup.alpha;

            // Check if the start and target alpha have the same approximate value
            if (!Mathf.Approximately(startAlpha, targetAlpha))
            {
                // When the current alpha already approximately equals the target, the delay and
                // loop are skipped. The alpha is set and onFinish runs in the first step.
                yield return new WaitForSeconds(delayMs / 1000f);

                while (elapsedTime < duration)
                {
                    float t = elapsedTime / duration;
                    float currentAlpha = Mathf.Lerp(startAlpha, targetAlpha, t);

                    canvasGroup.alpha = currentAlpha;

                    elapsedTime += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }
            canvasGroup.alpha = targetAlpha;

            onFinish?.Invoke();
        }
        #endregion

        #region TweenFunctions
        /// <summary>
        /// Maps t through the chosen curve. The coroutines always pass values from 0 up to just
        /// under 1. An enum value not listed falls back to linear.
        /// </summary>
        public static float GetTweenFunction(float t, EasingFunction tween = EasingFunction.EaseInOut)
        {
            // Holds the result for the cases that compute it in branches.
            float p = 0 ;
            switch (tween)
            {
                case EasingFunction.Linear:
                    return t;
                case EasingFunction.EaseIn:
                    return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
                case EasingFunction.EaseOut:
                    return Mathf.Sin(t * Mathf.PI * 0.5f);
                case EasingFunction.EaseInOut:
                    // Two parabolas meet at t = 0.5 with value 0.5. Example: t = 0.75 gives -1 +
                    // (4 - 1.5)·0.75 = 0.875.
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case EasingFunction.EaseInCubic:
                    return t * t * t;
                case EasingFunction.EaseOutCubic:
                    // With o = t - 1, this returns o³ + 1. Example: t = 0.5 gives -0.125 + 1 =
                    // 0.875.
                    var o = t - 1f;
                    t = o;
                    return o * t * t + 1f;
                case EasingFunction.EaseInOutCubic:
                    // Both branches give 0.5 at t = 0.5: 4·0.125 on the left, and (-0.5)(-1)(-1) +
                    // 1 on the right.
                    return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
                case EasingFunction.Exponential:
                    return t * t;
                case EasingFunction.SmoothStep:
                    return t * t * (3f - 2f * t);
                case EasingFunction.SmootherStep:
                    return t * t * t * (t * (6f * t - 15f) + 10f);
                case EasingFunction.ElasticEaseIn:
                    // At t = 1 the sine is sin(6.5π) = 1 and the power is 1, so the curve ends at
                    // 1. Before that, the power shrinks the oscillation toward 0.
                    return Mathf.Sin(13f * Mathf.PI * 0.5f * t) * Mathf.Pow(2f, 10f * (t - 1f));
                case EasingFunction.ElasticEaseOut:
                    return Mathf.Sin(-13f * Mathf.PI * 0.5f * (t + 1f)) * Mathf.Pow(2f, -10f * t) + 1f;
                case EasingFunction.ElasticEaseInOut:
                    if (t < 0.5f)
                        p = 0.5f * Mathf.Sin(13f * Mathf.PI * 0.5f * (2f * t)) * Mathf.Pow(2f, 10f * (2f * t - 1f));
                    else
                        p = 0.5f * (Mathf.Sin(-13f * Mathf.PI * 0.5f * ((2f * t - 1f) + 1f)) * Mathf.Pow(2f, -10f * (2f * t - 1f)) + 2f);
                    return p;
                case EasingFunction.BackEaseIn:
                    // Subtracting t·sin(πt) pulls the curve below zero early. Example: t = 0.5
                    // gives 0.125 - 0.5 = -0.375. At t = 1 the sine term vanishes and the result
                    // is 1.
                    return t * t * t - t * Mathf.Sin(t * Mathf.PI);
                case EasingFunction.BackEaseOut:
                    var wb = 1f - t;
                    // Runs the BackEaseIn formula on 1 - t and flips the result, so the overshoot
                    // comes near the end.
                    return 1f - (wb * wb * wb - wb * Mathf.Sin(wb * Mathf.PI));
                case EasingFunction.BackEaseInOut:
                    if (t < 0.5f)
                    {
                        var wf = 2f * t;
                        p = 0.5f * (wf * wf * wf - wf * Mathf.Sin(wf * Mathf.PI));
                    }
                    else
                    {
                        // wtb equals 2 - 2t, so the second half is the mirrored first half, scaled
                        // to half height and raised by 0.5.
                        var wtb = 1f - (2f * t - 1f);
                        p = 0.5f * (1f - (wtb * wtb * wtb - wtb * Mathf.Sin(wtb * Mathf.PI))) + 0.5f;
                    }
                    return p;
                case EasingFunction.BounceEaseIn:
                    // Bounce-in is bounce-out reflected in both time and value.
                    return 1f - GetTweenFunction(1f - t, EasingFunction.BounceEaseOut);
                case EasingFunction.BounceEaseOut:
                    // Four parabola segments split at 1/2.75, 2/2.75 and 0.9. The first is
                    // 121/16·t², and the last reaches 10.8 - 20.52 + 10.72 = 1 at t = 1.
                    if (t < (1f / 2.75f))
                        p = 121f * t * t / 16f;
                    else if (t < (2 / 2.75f))
                    {
                        p = 9.075f * t * t - 9.9f * t + 3.4f;
                    }
                    else if (t < 0.9f)
                    {
                        p = 12.066482f * t * t - 19.635458f * t + 8.898061f;
                    }
                    else
                    {
                        p = 10.8f * t * t - 20.52f * t + 10.72f;
                    }
                    return p;
                case EasingFunction.BounceEaseInOut:
                    // Each half runs a full bounce curve at double speed, scaled to half height.
                    if (t < 0.5f)
                        p = 0.5f * GetTweenFunction(t * 2f, EasingFunction.BounceEaseIn);
                    else
                        p = 0.5f * GetTweenFunction(t * 2f - 1f, EasingFunction.BounceEaseOut) + 0.5f;
                    return p;
                default:
                    return t;
            }
        }
        #endregion
    }
}
