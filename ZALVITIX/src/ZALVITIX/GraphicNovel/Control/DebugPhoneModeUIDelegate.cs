/*
 * Stands in for the phone-mode UI by logging each call it receives together with its argument.
 * Only StartPhoneCall acts: it immediately chooses the component's pick-up option, so the call
 * proceeds as if the player answered, with no UI shown.
 */
using System;
using ZALVITIX.GraphicNovel.Components;
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovel.Messages;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Control
{
    public class DebugPhoneModeUIDelegate : IPhoneModeUIDelegate
    {
        public event Action OnClick;

        public void StartPhoneCall(PhoneCallStartComponent component)
        {
            Debug.LogFormat("{0}.{1}() called with argument {2}", this.GetType().Name, "StartPhoneCall", component);
            Debug.LogFormat("{0} choosing {1}", this.GetType().Name, "PickUpOption");
            // If the component has no pick-up option, PickUpOption yields null, and that null is
            // what gets passed to Choose.
            component.Choose(component.PickUpOption);
        }

        public void SetContactInfo(PhoneCallContactInfoComponent component)
        {
            Debug.LogFormat("{0}.{1}() called with argument {2}", this.GetType().Name, "SetContactInfo", component);
        }

        public void ShowDialogueMessage(PhoneCallDialogueMessage message)
        {
            Debug.LogFormat("{0}.{1}() called with argument {2}", this.GetType().Name, "ShowDialogueMessage", message);
        }

        public void ShowChoice(PhoneCallChoiceComponent component)
        {
            Debug.LogFormat("{0}.{1}() called with argument {2}", this.GetType().Name, "ShowChoice", component);
        }

        /// <summary>
        /// The hang-up target is only logged, so nothing in this delegate ever ends a call.
        /// </summary>
        public void SetActiveHangerUpper(IHangerUpper hangerUpper)
        {
            Debug.LogFormat("{0}.{1}() called with argument {2}", this.GetType().Name, "SetActiveHangerUpper", hangerUpper);
        }

        public void HidePhoneModeUI()
        {
            Debug.LogFormat("{0} called {1}", this.GetType().Name, "HidePhoneModeUI");
        }
    }
}
