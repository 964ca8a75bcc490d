/*
 * Base for chat message views: InstantMessageUI instantiates a subclass prefab and calls Init with
 * the message to display.
 */
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public abstract class IMBaseMessageUI : ThemeUiElement
    {
        public abstract void Init(BaseMessage message);
    }
}
