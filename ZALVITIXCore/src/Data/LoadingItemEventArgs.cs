/*
 * Argument types for the four IProgressItemLoader events; LoadingProgressManager reads only
 * DisplayText from them.
 */
using System;

namespace ZALVITIX.Core.Data
{
	public class LoadingStartedEventArgs
	{
		public string DisplayText;
		/// <summary>
		/// Total number of items
		/// </summary>
		public Int32 NItems;
	}

	public class LoadingFinishedEventArgs
	{
		public string DisplayText;
		public Int32 NItems;
	}

	public class ItemLoadedEventArgs
	{
		public string DisplayText;
	}

	public class ItemLoadingEventArgs
	{
		public string DisplayText;
		public Single ItemProgress;
	}
}
