/*
 * Combines the progress of several IProgressItemLoader instances into one weighted value plus the
 * latest display text. Loaders are registered once; those marked IsAlwaysRequired count at all
 * times, others join when they raise LoadingStarted and drop out once as many LoadingFinished
 * events have arrived as there are active loaders. Every loader event raises ProgressUpdated with
 * the recalculated value.
 */
using System;
using System.Collections.Generic;

namespace ZALVITIX.Core.Data
{
	public class LoadingProgressManager
	{
		public event Action<float> ProgressUpdated;
		public string CurrentDisplayText { get; private set; }
		private List<IProgressItemLoader> _registeredLoaders; // For error checking, each loader should only be registered once
		private List<IProgressItemLoader> _activeLoaders; // Active loaders and currently waiting loaders
		private int _finishedCount;

		public LoadingProgressManager()
		{ 
			_registeredLoaders = new List<IProgressItemLoader>();
			_activeLoaders = new List<IProgressItemLoader>();
		}

		public void RegisterLoader(IProgressItemLoader loader)
		{
			if (_registeredLoaders.Contains(loader))
			{
				UnityEngine.Debug.LogErrorFormat("Loader already registered in {0}: {1}", GetType(), loader);
				return;
			}

			_registeredLoaders.Add(loader);
			// Special case
			if (loader.IsAlwaysRequired)
				SetLoaderActive(loader);

			loader.LoadingStarted += Loader_LoadingStarted;
			loader.ItemLoading += Loader_ItemLoading;
			loader.ItemLoaded += Loader_ItemLoaded;
			loader.LoadingFinished += Loader_LoadingFinished;
		}

		private void Loader_LoadingStarted(IProgressItemLoader loader, LoadingStartedEventArgs args)
		{
			SetLoaderActive(loader);
			CurrentDisplayText = args.DisplayText;
			OnProgressUpdated();
		}

		private void Loader_ItemLoading(IProgressItemLoader loader, ItemLoadingEventArgs args)
		{
			CurrentDisplayText = args.DisplayText;
			OnProgressUpdated();
		}

		private void Loader_ItemLoaded(IProgressItemLoader loader, ItemLoadedEventArgs args)
		{
			CurrentDisplayText = args.DisplayText;
			OnProgressUpdated();
		}

		/// <summary>
		/// With two active loaders, the first finish makes the count 1 and nothing resets; the
		/// second makes it 2, which clears the count and drops the loaders that are not always
		/// required.
		/// </summary>
		private void Loader_LoadingFinished(IProgressItemLoader loader, LoadingFinishedEventArgs args)
		{
			CurrentDisplayText = args.DisplayText;
			OnProgressUpdated();
			// Reset active loaders when all loaders finished
			if (++_finishedCount >= _activeLoaders.Count)
				ResetProgress();
		}

		private void SetLoaderActive(IProgressItemLoader loader)
		{
			if (!_activeLoaders.Contains(loader))
				_activeLoaders.Add(loader);
		}

		/// <summary>
		/// Weighted average of CurrentLoadingProgress by LoadingWeight over the active loaders, so
		/// a loader of weight 3 moves the total three times as much as one of weight 1.
		/// </summary>
		private float GetProgress()
		{
			float totalProgress = 0;
			float totalWeights = 0;
			foreach (var loader in _activeLoaders)
			{
				totalProgress += loader.CurrentLoadingProgress * loader.LoadingWeight;
				totalWeights += loader.LoadingWeight;
			}
			return totalProgress / totalWeights;
		}

		private void ResetProgress()
		{
			_finishedCount = 0;
			// Remove non-required loaders
			for (int i = _activeLoaders.Count - 1; i >= 0; --i)
			{
				if (!_activeLoaders[i].IsAlwaysRequired)
					_activeLoaders.RemoveAt(i);
			}
		}

		private void OnProgressUpdated()
		{
			if (ProgressUpdated != null)
				ProgressUpdated(GetProgress());
		}

	}
}
