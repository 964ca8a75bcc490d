/*
 * Declares a text message view: Enable takes a parent along with title and text, Redraw swaps the
 * text, and SkipTextAnimation ends the reveal. Flags report whether an animation or a text reveal
 * is running. StyleMode lists None, Default and Override.
 */
using UnityEngine;

namespace ZALVITIX.GraphicNovel.UI
{
    public interface ITextMessageUI
    {
        string MessageTitle { get; }
        bool IsPlayingAnimation { get; }
        bool IsRevealingText { get; }
        GameObject GameObject { get; }
        RectTransform RectTransform { get; }

        void Enable( Transform parent, string messageTitle, string messageText );
        void Redraw( string messageTitle, string messageText );
        void Disable();
        void SkipTextAnimation();
        void SetParentTransform( Transform parent );
        void SetChoiceUI( bool enabled );
    }

    public enum StyleMode
    {
        None,
        Default,
        Override
    }
}
