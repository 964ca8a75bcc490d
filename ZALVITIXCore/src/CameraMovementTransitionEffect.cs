/*
 * Moves and turns a camera transform from a start pose to an end pose over a set time, as a
 * coroutine that yields once per frame. Each frame maps elapsed time through a quadratic
 * ease-in-out curve to a blend factor from 0 to 1, which drives both the position and rotation
 * lerps; onFinish runs once the duration has passed.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ZALVITIX.Core
{
    public class CameraMovementTransitionEffect : ITransitionEffect
    {
        private Vector3 _startPosition;
        private Vector3 _endPosition;
        private Quaternion _startRotation;
        private Quaternion _endRotation;
        private float _duration;

        public Transform CameraTransform { get; set; }

        public CameraMovementTransitionEffect(Vector3 startPosition, Vector3 endPosition,
            Quaternion startRotation, Quaternion endRotation, float duration)
        {
            _startPosition = startPosition;
            _endPosition = endPosition;
            _startRotation = startRotation;
            _endRotation = endRotation;
            _duration = duration;
        }

        public IEnumerator EffectPlaybackAsync(Action onFinish)
        {
            // Camera.main is looked up only when no transform was set, and the result is kept in
            // the property for later playbacks.
            if (CameraTransform == null)
            {
                CameraTransform = Camera.main.transform;
            }

            CameraTransform.position = _startPosition;
            CameraTransform.rotation = _startRotation;

            // Time.time is scaled game time, so a changed time scale speeds up, slows or pauses
            // the move.
            float startTime = Time.time;
            bool isMoving = true;
            while (isMoving)
            {
                var elapsedTime = Time.time - startTime;
                // The strict comparison means the loop ends on the first frame after the duration;
                // it leaves the pose from the previous frame and does not set the end pose itself.
                if (elapsedTime > _duration)
                {
                    isMoving = false;
                    onFinish?.Invoke();
                    yield break;
                }
                var t = QuadraticEasingInOut(elapsedTime, 0.0f, 1.0f, _duration);
                CameraTransform.position = Vector3.Lerp(_startPosition, _endPosition, t);
                CameraTransform.rotation = Quaternion.Lerp(_startRotation, _endRotation, t);
                yield return null;
            }
        }

        private float QuadraticEasingInOut(float t, float b, float c, float d)
        {
            // Example with d = 2: t = 0.5 gives 0.5 < 1, so 0.5 * 0.25 = 0.125; t = 1.5 becomes
            // 0.5 after the decrement, giving -0.5 * (0.5 * -1.5 - 1) = 0.875.
            t /= d / 2;
            if (t < 1) return c / 2 * t * t + b;
            t--;
            return -c / 2 * (t * (t - 2) - 1) + b;
        }

        public void CleanUp()
        {
        }
    }
}
