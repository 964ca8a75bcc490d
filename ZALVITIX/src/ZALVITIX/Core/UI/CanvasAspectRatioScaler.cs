/*
 * Sets the match-width-or-height blend of each listed CanvasScaler from the current screen aspect
 * ratio, once, in Awake. A two-key AnimationCurve maps the aspect ratio _matchWidth to 0 (match
 * width) and _matchHeight to 1 (match height). The result of that curve is written to every scaler
 * in MatchWidthOrHeight mode. A scaler in any other mode is left unchanged and a warning is
 * logged.
 */
using UnityEngine;

namespace ZALVITIX.Core.UI
{
    using ZALVITIX.Core.UI.Base;
    using ZALVITIX.Core.Utils;

    using UnityEngine.UI;

    public class CanvasAspectRatioScaler : MonoBehaviour
    {
        /* 4 : 3 = 1.33333*/
        /* 16 : 9 = 1.77777 FHD aspect ratio */
        /* 19.5 : 9 = 2.16666  Iphone X*/


        [SerializeField]
        private UnityEngine.UI.CanvasScaler[] _canvasScalers;

        /// <summary>
        /// Rebuilt from the two serialized match points on every recalculation, so edits to them
        /// apply the next time the scale is recalculated.
        /// </summary>
        private AnimationCurve _aspectRatioToCanvasScale;

        [SerializeField]
        [Header("Match Width at:")]
        private float _matchWidth = 0.4615f;

        [SerializeField]
        [Header("Match Height at:")]
        private float _matchHeight = 9f / 16f;

        void Awake()
        {
            RecalculateCanvasScale();
        }

        private void RecalculateCanvasScale()
        {
            bool hasCanvasScalers = _canvasScalers != null && _canvasScalers.Length > 0;
            if (hasCanvasScalers)
            {
                // A Keyframe built from only a time and a value has flat tangents, so between the
                // two keys the curve eases instead of moving in a straight line.
                Keyframe[] keyframes = new Keyframe[2];
                keyframes[0] = new Keyframe(_matchWidth, 0);
                keyframes[1] = new Keyframe(_matchHeight, 1);

                _aspectRatioToCanvasScale = new AnimationCurve(keyframes);

                // Both sides are cast to float so that a portrait 1080x1920 screen gives 0.5625
                // instead of integer 0.
                float resolutionAspectRatio = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;

                foreach (var canvasScaler in _canvasScalers)
                {
                    if (canvasScaler != null)
                    {
                        // Each non-null scaler is enabled before its mode is checked, so even a
                        // scaler that only gets the warning ends up enabled.
                        canvasScaler.enabled = true;
                        CanvasScaler.ScreenMatchMode screenMatchMode = canvasScaler.screenMatchMode;

                        if (screenMatchMode == CanvasScaler.ScreenMatchMode.MatchWidthOrHeight)
                        {
                            // Example: 1080x1920 gives 0.5625, the _matchHeight key, so the scaler
                            // matches height (1), and a ratio of 0.4615 matches width (0). The
                            // clamp keeps the value in 0..1 for ratios beyond either key.
                            canvasScaler.matchWidthOrHeight = Mathf.Clamp(_aspectRatioToCanvasScale.Evaluate(resolutionAspectRatio), 0f, 1f);
                        }
                        else
                        {
                            Debug.LogWarning("CanvasScaler:" + canvasScaler.gameObject.name + "is not in MatchWidthOrHeight Mode!", canvasScaler);
                        }
                    }
                }
            }
        }
    }
}
