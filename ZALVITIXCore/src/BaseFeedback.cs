using System;
using UnityEngine;
using ZALVITIX.Core.Events;

namespace ZALVITIX.Core
{
	public abstract partial class BaseFeedback<T> : IFeedback
	{
		public string ID { get; protected set; }

		public string TargetID { get; protected set; }

		private readonly GamebookCallbacks _callbacks;

		protected readonly Func<string, IMarker> _getMarker;

		/// <summary>
		/// Only the resolver and callbacks must be non-null; id and targetID may be null.
		/// </summary>
		protected BaseFeedback(string id, string targetID, Func<string, IMarker> getMarker, GamebookCallbacks callbacks)
		{
			if (getMarker == null)
			{
				throw new ArgumentNullException(nameof(getMarker));
			}

			if (callbacks == null)
			{
				throw new ArgumentNullException(nameof(callbacks));
			}

			ID = id;
			TargetID = targetID;
			
			_getMarker = getMarker;
			_callbacks = callbacks;
		}

		/// <summary>
		/// Fetches the target marker, applies the feedback to it and raises OnApplyFeedback. A
		/// target that is missing or of another type is logged and left alone.
		/// </summary>
		public void Apply()
		{
			var marker = _getMarker(TargetID) as IMarker<T>;
			if (marker == null)
			{
				Debug.LogErrorFormat("{0} {1}: target marker {2} not found", GetType().Name, ID, TargetID);
				return;
			}

			var oldValue = marker.Value;
			ApplyFeedback(marker);
			_callbacks.Invoke_OnApplyFeedback(new FeedbackEventData(marker, !Equals(oldValue, marker.Value)));
		}

		/// <summary>
		/// Default writes the value directly; subclasses override for operators or extra state.
		/// </summary>
		protected virtual void ApplyFeedback(IMarker<T> marker)
		{
			marker.Value = GetValue(); 
		}

		protected abstract T GetValue();
    }
}
