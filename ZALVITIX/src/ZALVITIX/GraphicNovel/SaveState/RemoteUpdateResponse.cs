/*
 * Holds a server timestamp in a public field and has no other logic.
 */
using ZALVITIX.Core.Utils;

namespace ZALVITIX.GraphicNovel.SaveState
{
    public class RemoteUpdateResponse
    {
        public Timestamp ServerTimestamp;
    }
}
