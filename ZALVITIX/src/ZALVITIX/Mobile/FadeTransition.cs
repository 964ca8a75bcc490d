/*
 * Fades a CanvasGroup's alpha to show or hide an overlay and reports completion through promises.
 * Each ShowAsync or HideAsync first stops any running fade and rejects promises still waiting on
 * it. It then either sets alpha at once and resolves, or queues the promise and starts a coroutine
 * that lerps alpha and resolves the queue when the fade ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace ZALVITIX.Mobile
{
	/// <summary>
	/// IPromise based WindowTransition implementation for fading an overlay's alpha in and out.
	/// Using the same Canvas or using nested Canvas components both work.
	/// </summary>
	public class FadeTransition : WindowTransitionAnimator
	{
		private enum TransitionState
		{
			FadeIn,
			FadeOut
		};

		[SerializeField]
		private CanvasGroup _canvasGroup;

		[SerializeField]
		private float _fadeDuration = 0.5f;

		private Coroutine _fadeTransitionCoroutine;
		
		private Queue<IPendingPromise> _pendingPromises;

		public override IPromise ShowAsync(bool animated = false)
		{
			// Cancelling first means only the newest request's promise can resolve; an earlier
			// animated call's promise is rejected rather than left pending.
			CancelPendingTransition();

			var promise = new Promise();
			
			if (animated)
			{
				GetPendingPromises().Enqueue(promise);

				ShowAnimated();
			}
			else
			{
				ShowImmediate();

				promise.Resolve();
			}

			return promise;
		}

		public override IPromise HideAsync(bool animated = false)
		{
			CancelPendingTransition(); 

			var promise = new Promise();
			
			if (animated)
			{
				GetPendingPromises().Enqueue(promise);

				HideAnimated();
			}
			else
			{
				HideImmediate();

				promise.Resolve();
			}

			return promise;
		}

		private void ShowImmediate()
		{
			_canvasGroup.alpha = 1;
		}

		private void HideImmediate()
		{
			_canvasGroup.alpha = 0;
		}

		private void ShowAnimated()
		{
			_fadeTransitionCoroutine = StartCoroutine(StartFading(_fadeDuration, TransitionState.FadeIn));
		}

		public void HideAnimated()
		{
			_fadeTransitionCoroutine = StartCoroutine(StartFading(_fadeDuration, TransitionState.FadeOut));
		}

		private IEnumerator StartFading(float duration, TransitionState state)
		{
			float startAlpha = _canvasGroup.alpha;
			
			float targetAlpha = 0f;

			switch (state)
			{
				case TransitionState.FadeIn:
					targetAlpha = 1f;
					break;
				case TransitionState.FadeOut:
					targetAlpha = 0f;
					break;
				default:
					yield break;
			}

			float transitionEndTime = Time.time + duration;

			while(transitionEndTime > Time.time)
			{
				yield return new WaitForEndOfFrame();

				// The lerp starts from the alpha at fade start, so a fade interrupted at 0.4
				// resumes from 0.4; with a 0.5s duration and 0.25s left, progress is 0.5 and alpha
				// becomes 0.7 when fading in.
				_canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, 1f - (transitionEndTime - Time.time) / duration);
			}

			// Snaps to the exact target because the last lerp step can stop short of it; this also
			// covers a zero duration, where the loop never runs.
			_canvasGroup.alpha = targetAlpha;

			ResolvePendingPromises();
		}

		private void CancelPendingTransition()
		{
			if (_fadeTransitionCoroutine != null)
			{
				StopCoroutine(_fadeTransitionCoroutine);
            }

			RejectPendingPromises($"{GetType()}.{nameof(CancelPendingTransition)}() was called: rejecting pending promises");		
		}

		private void ResolvePendingPromises()
		{
			while (GetPendingPromises().Count > 0)
			{		
				GetPendingPromises().Dequeue().Resolve();
			}
		}

		private void RejectPendingPromises(string message)
		{
			while (GetPendingPromises().Count > 0)
			{		
				GetPendingPromises().Dequeue().Reject(new Exception(message));
			}
		}

		/// <summary>
		/// Lazily creates the queue on first use, so callers never see null.
		/// </summary>
		private Queue<IPendingPromise> GetPendingPromises()
		{
			if (_pendingPromises == null)
			{
				_pendingPromises = new Queue<IPendingPromise>();
			}

			return _pendingPromises;
		}
	}
}
