/*
 * Accepts a write-only callback that receives a loaded IEpisode.
 */
using ZALVITIX.Core;
using RSG;
using System;

namespace ZALVITIX.GraphicNovel.BookStore
{
	public interface ILoadedEpisodeResolver
	{
		Action<IEpisode> EpisodeLoadedListener { set; }
	}
}
