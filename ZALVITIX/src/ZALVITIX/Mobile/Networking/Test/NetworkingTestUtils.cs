using System;
using System.Collections;
using UnityEngine;

namespace ZALVITIX.Mobile.Networking.Test
{
	/// <summary>
	/// Helpers for networking tests
	/// </summary>
	public static class NetworkingTestUtils
	{
		public static void SetBoolToValue(ref bool value1, bool value2)
		{
			value1 = value2;
		}

		/// <summary>
		/// Wait until the condition is met or the timeout in ms has passed
		/// </summary>
		public static IEnumerator WaitUntilConditionOrTimeout(Func<bool> conditionToEnd, int timeoutThresholdMs)
		{
			System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
			timer.Start();

			// Yields once per frame, so the real wait can exceed the timeout by up to one frame.
			while (conditionToEnd != null && !conditionToEnd() && timer.ElapsedMilliseconds < timeoutThresholdMs)
			{
				yield return null;
			}

			timer.Stop();

			if (conditionToEnd == null)
			{
				Debug.LogError("Function is null");
			}
			else if (timer.ElapsedMilliseconds >= timeoutThresholdMs && !conditionToEnd())
			{
				Debug.LogWarning("Timed out");
			}

			Debug.LogFormat("Time passed ms = {0}", timer.ElapsedMilliseconds);
			yield return null;
		}
	}
}
