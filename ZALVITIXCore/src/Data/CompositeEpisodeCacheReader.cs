/*
 * Presents several episode cache readers as one, so the same episode ID may be held by more than
 * one child. Lookups ask every child, and where several hold an ID the copy with the latest
 * Timestamp wins; existence checks stop at the first child that has it.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZALVITIX.Core.Data
{
	/// <summary>
	/// A combined episode reader that combines catalog episodes and external ones
	/// </summary>
	public class CompositeEpisodeCacheReader : IEpisodeCacheReader
	{
		private readonly List<IEpisodeCacheReader> _children;

		public CompositeEpisodeCacheReader(params IEpisodeCacheReader[] children)
		{
			_children = children.ToList();
		}

		public EpisodeMetadata GetCachedEpisode(string episodeID)
		{
			// Pick episode with the latest timestamp
			EpisodeMetadata selectedEpisode = null;
			foreach (var child in _children)
			{
				if (child.HasCachedEpisode(episodeID))
				{
					EpisodeMetadata candidateEpisode = child.GetCachedEpisode(episodeID);
					// Only a strictly greater timestamp replaces the pick, so on a tie the earlier
					// child in constructor order is kept.
					if (selectedEpisode == null || candidateEpisode.Timestamp > selectedEpisode.Timestamp)
						selectedEpisode = candidateEpisode;
				}
			}
			return selectedEpisode;
		}

		public IEnumerable<EpisodeMetadata> GetAllEpisodes()
		{
			var allEpisodes = new List<EpisodeMetadata>();

			foreach (var child in _children)
			{
				var episodes = child.GetAllEpisodes();
				foreach (var episode in episodes)
				{
					// Pick episode with the latest timestamp
					int duplicateIndex = allEpisodes.FindIndex(e => e.ID == episode.ID);
					// The first copy of an ID fixes its position in the merged list even when a
					// later child's newer copy replaces it there.
					if (duplicateIndex < 0)
						allEpisodes.Add(episode);
					else if (allEpisodes[duplicateIndex].Timestamp < episode.Timestamp)
						allEpisodes[duplicateIndex] = episode;
				}
			}

			return allEpisodes;
		}

		public bool HasCachedEpisode(string episodeID)
		{
			foreach (var child in _children)
			{
				if (child.HasCachedEpisode(episodeID))
					return true;
			}
			return false;
		}
	}
}
