/*
 * Carries the chapter to start together with its markers.
 */
using ZALVITIX.Core;
using System.Collections.Generic;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public class StartChapterArgs
    {
        public GraphicNovel.BookStore.Chapter Chapter;
        public IEnumerable<IMarker> Markers;
    }
}
