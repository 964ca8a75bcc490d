/*
 * Debug page titled "GB Live" with no content of its own; it only draws the grid of child pages
 * added to it and the selected child.
 */
using UnityEngine;

namespace ZALVITIX.Core.Client
{
    public class DebugGamebookLive : BaseDebugPage
    {
        public override string Title { get { return "GB Live"; } }

        public override void Draw()
        {
            DrawCompleteDebugPage();
        }
    }
}
