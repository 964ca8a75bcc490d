/*
 * Root debug page with an empty title that draws nothing but its child-page grid and the selected
 * child.
 */
using UnityEngine;

namespace ZALVITIX.Core.Client
{
    public class DebugOverview : BaseDebugPage
    {
        public override string Title { get { return ""; } }

        public override void Draw()
        {
            DrawCompleteDebugPage();
        }
    }
}
