using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Data
{
	/// <summary>
	/// Episode reader for a catalog folder
	/// </summary>
	public class EpisodeCacheReader : IEpisodeCacheReader
	{
		private readonly IBaseContainer<EpisodeMetadata> _episodeRegistry;

		public EpisodeCacheReader(IBaseContainer<EpisodeMetadata> episodeRegistry)
		{ 
			_episodeRegistry = episodeRegistry;
		}

		public EpisodeMetadata GetCachedEpisode(string episodeID)
		{
			// Missing IDs log an error and return null rather than throwing.
			if (!HasCachedEpisode(episodeID))
			{
				Debug.LogError($"{GetType()} does not have a cached episode for ID {episodeID}");
				return null;
			}

			return _episodeRegistry.Get(episodeID);
		}

		public IEnumerable<EpisodeMetadata> GetAllEpisodes()
		{
			// Returns the live registry, so enumerating it while episodes are added or cleared can
			// see the change.
			return _episodeRegistry;
		}

		public bool HasCachedEpisode(string episodeID)
		{
			return _episodeRegistry.Contains(episodeID);
		}
	}
}
