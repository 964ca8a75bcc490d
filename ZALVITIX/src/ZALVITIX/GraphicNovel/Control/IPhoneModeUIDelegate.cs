/*
 * Declares the phone call UI surface. It takes the call start and contact info components, shows
 * dialogue messages and choices, holds the current IHangerUpper, can be hidden, and reports clicks
 * through OnClick.
 */
using System;
using ZALVITIX.GraphicNovel.Components;
using ZALVITIX.GraphicNovel.Messages;

namespace ZALVITIX.GraphicNovel.Control
{
    /// <summary>
    /// Interface for widgets that Display a phone call UI
    /// </summary>
    public interface IPhoneModeUIDelegate
    {
        event Action OnClick;

        void StartPhoneCall( PhoneCallStartComponent component );
        void SetContactInfo( PhoneCallContactInfoComponent component );

        void ShowDialogueMessage( PhoneCallDialogueMessage message );
        void ShowChoice( PhoneCallChoiceComponent component );
        void SetActiveHangerUpper( IHangerUpper hangerUpper );

        void HidePhoneModeUI();
    }
}
