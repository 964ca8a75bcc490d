/*
 * Pairs image metadata with a confirmation event. A caller writes the file to CachePath, then
 * calls ConfirmWriteToCache, which raises WriteConfirmed on each call and does nothing when no
 * handler is attached.
 */
using System;

namespace ZALVITIX.Mobile.GameSparks
{
	public class ImageDownloadableCacheItem
	{
		public event Action WriteConfirmed;
		
		public ImageDownloadableMetadata Metadata { get; private set; }
		
		public string CachePath => Metadata.AbsolutePath;
		
		public ImageDownloadableCacheItem(ImageDownloadableMetadata metadata)
		{
			Metadata = metadata;
		}

		public void ConfirmWriteToCache()
		{
			if (WriteConfirmed != null)
			{
				WriteConfirmed.Invoke();
			}
		}
	}
}
