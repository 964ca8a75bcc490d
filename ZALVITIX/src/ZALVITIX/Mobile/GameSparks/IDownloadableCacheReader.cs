/*
 * Reads the download cache: cached image and episode metadata by download code, each paired with a
 * Has check, plus a way to list all cached downloadables.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Data;

namespace ZALVITIX.Mobile.GameSparks
{
	public interface IDownloadableCacheReader
	{
		ImageDownloadableMetadata GetCachedImage( string downloadCode );
		bool HasCachedImageDownloadable( string downloadCode );

		EpisodeMetadata GetCachedEpisode( string downloadCode );
		bool HasCachedEpisodeDownloadable( string downloadCode );

		IEnumerable<IDownloadableMetadata> GetAllDownloadables();
	}
}
