/*
 * Drives the phone-call UI from the story's module components. StartListening records each
 * component in a set and hands it to the UI delegate according to its concrete type. Start, choice
 * and hang-up components become the active hanger-upper, and contact info is shown. Dialogue
 * components are wired both ways: their display requests go to ShowMessage and the delegate's
 * clicks go to their Continue. StopListening undoes only the dialogue wiring, so every started
 * dialogue component must be stopped to detach its handlers.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Components;
using ZALVITIX.GraphicNovel.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Control
{
	public class PhoneModeComponentListener : IModuleComponentListener 
	{
		#region Member Variables

		/// <summary>
		/// Membership makes starting and stopping idempotent: a second start, or a stop of a
		/// component never started, returns early.
		/// </summary>
		private readonly HashSet<IModuleComponent> _currentlyListeningComponents;

		private readonly IMessageHandler _audioMessageHandler;

		private IPhoneModeUIDelegate _uiDelegate;

		#endregion

		public PhoneModeComponentListener(IPhoneModeUIDelegate uiDelegate, IMessageHandler audioMessageHandler) 
		{
			_uiDelegate = uiDelegate;
			_audioMessageHandler = audioMessageHandler;

			_currentlyListeningComponents = new HashSet<IModuleComponent>();
		}

		#region Implementation of IModuleComponentListener

		public bool CanListen(IModuleComponent component) 
		{
			return true;
		}

		public bool IsListening(IModuleComponent component)
		{
			return _currentlyListeningComponents.Contains(component);
		}
		
		public void StartListening(IModuleComponent component) 
		{
			// CanListen always returns true, so only the duplicate check can end this early.
			if(!CanListen(component) || IsListening(component))
			{
				return;
			}

			_currentlyListeningComponents.Add(component);
			
			// Only the first matching branch runs. Any other type except NullModuleComponent hides
			// the phone UI, while a NullModuleComponent leaves the UI as it is.
			if(component is PhoneCallStartComponent)
			{
				StartListeningStartComponent(component as PhoneCallStartComponent);
			}
			else if(component is PhoneCallContactInfoComponent)
			{
				_uiDelegate.SetContactInfo(component as PhoneCallContactInfoComponent);
			}
			else if(component is PhoneCallDialogueComponent)
			{
				StartListeningDialogueComponent(component as PhoneCallDialogueComponent);
			}
			else if(component is PhoneCallChoiceComponent)
			{
				StartListeningChoiceComponent(component as PhoneCallChoiceComponent);
			}
			else if(component is PhoneCallHangUpComponent)
			{
				_uiDelegate.SetActiveHangerUpper(component as PhoneCallHangUpComponent);
			}
			else if(!(component is NullModuleComponent))
			{
				_uiDelegate.HidePhoneModeUI();
			}
		}

		public void StopListening(IModuleComponent component) 
		{
			if(!IsListening(component))
			{
				return;
			}

			if(component is PhoneCallDialogueComponent)
			{
				StopListeningDialogueComponent(component as PhoneCallDialogueComponent);
			}

			_currentlyListeningComponents.Remove(component);
		}

		#endregion

		private void StartListeningStartComponent(PhoneCallStartComponent component)
		{
			_uiDelegate.StartPhoneCall(component);
			_uiDelegate.SetActiveHangerUpper(component);
		}

		private void StartListeningDialogueComponent(PhoneCallDialogueComponent component)
		{
			component.RequestDisplayMessageEvent += ShowMessage;

			_uiDelegate.OnClick += component.Continue;
		}


		private void StartListeningChoiceComponent(PhoneCallChoiceComponent component)
		{
			_uiDelegate.ShowChoice(component);
			_uiDelegate.SetActiveHangerUpper(component);
		}

		private void StopListeningDialogueComponent(PhoneCallDialogueComponent component)
		{
			component.RequestDisplayMessageEvent -= ShowMessage;

			_uiDelegate.OnClick -= component.Continue;
		}

		/// <summary>
		/// Dialogue messages go to the UI. Anything else is offered to the audio handler with a
		/// second argument of false, and an error is logged only when that handler declines it.
		/// </summary>
		private void ShowMessage(IMessage message)
		{
			if(message is PhoneCallDialogueMessage)
			{
				_uiDelegate.ShowDialogueMessage(message as PhoneCallDialogueMessage);
			}
			else if(!_audioMessageHandler.TryHandleMessage(message, false))
			{
        Debug.LogErrorFormat("Invalid message type in {0}: {1}", GetType().Name, message.GetType());
			}
		}

	}
}
