/*
 * Combines several downloadable cache readers behind one reader. Lookups query every child in
 * order without stopping early, so when more than one child holds a download code the last one
 * wins. The Has methods report whether any child holds the code, and GetAllDownloadables merges
 * all children's entries into one set.
 */
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Data;

namespace ZALVITIX.Mobile.GameSparks
{
    public class CompositeDownloadableCacheReader : IDownloadableCacheReader
    {
        private readonly List<IDownloadableCacheReader> _children;

        public CompositeDownloadableCacheReader(params IDownloadableCacheReader[] children)
        {
            // Copies the argument array into a list, and passing null throws from ToList. With no
            // children every lookup returns null, false or an empty set.
            _children = children.ToList();
        }

        public ImageDownloadableMetadata GetCachedImage(string downloadCode)
        {
            ImageDownloadableMetadata data = null;
            foreach (var child in _children)
            {
                // Only children that report the item are asked for it, and a later match
                // overwrites an earlier one.
                if (child.HasCachedImageDownloadable(downloadCode))
                {
                    data = child.GetCachedImage(downloadCode);
                }
            }
            return data;
        }
        public bool HasCachedImageDownloadable(string downloadCode)
        {
            var hasDownloadable = false;
            foreach (var child in _children)
            {
                if (child.HasCachedImageDownloadable(downloadCode))
                {
                    hasDownloadable = true;
                }
            }
            return hasDownloadable;
        }

        public EpisodeMetadata GetCachedEpisode(string downloadCode)
        {
            EpisodeMetadata data = null;
            foreach (var child in _children)
            {
                if (child.HasCachedEpisodeDownloadable(downloadCode))
                {
                    data = child.GetCachedEpisode(downloadCode);
                }
            }
            return data;
        }
        public bool HasCachedEpisodeDownloadable(string downloadCode)
        {
            var hasDownloadable = false;
            foreach (var child in _children)
            {
                if (child.HasCachedEpisodeDownloadable(downloadCode))
                {
                    hasDownloadable = true;
                }
            }
            return hasDownloadable;
        }

        public IEnumerable<IDownloadableMetadata> GetAllDownloadables()
        {
            // A HashSet drops entries that compare equal across children, so overlapping caches
            // yield each downloadable once under its own equality rules.
            var downloadables = new HashSet<IDownloadableMetadata>();

            foreach (var child in _children)
            {
                downloadables.AddRange(child.GetAllDownloadables());
            }
            return downloadables;
        }


    }
}
