/*
 * Passes screen and message requests straight to one InstantMessageUI. Each Show method enables
 * that view before adding its text, image or narrative message. ShowScreenWithBackground only sets
 * the background and does not enable the view. HideScreen disables it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using ZALVITIX.GraphicNovel.Messages;
using ZALVITIX.GraphicNovel.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
	public class InstantMessageUIController : MonoBehaviour
	{
		[Header("Transforms")]
		[SerializeField] private Transform _messagePoolContainer;
		[SerializeField] private Transform _activeMessageContainer;
		[SerializeField] InstantMessageUI _instantMessageUI;

		public void SetOnClickEvent(Action action)
		{
			_instantMessageUI.SetOnScrollViewClickEvent(action);
		}

		public void ShowScreenWithBackground(Sprite backgroundImage)
		{
			_instantMessageUI.SetBG(backgroundImage);
		}

		public void HideScreen()
		{
			_instantMessageUI.Disable();
		}

		public void ShowTextMessage(MessengerDialogueMessage message)
		{
			_instantMessageUI.Enable();
			_instantMessageUI.AddTextMessage(message);
		}

		public void ShowImageMessage(MessengerImageMessage message)
		{
			_instantMessageUI.Enable();
			_instantMessageUI.AddImageMessage(message);
		}

		public void ShowNarrativeMessage(MessengerNarrativeMessage message)
		{
			_instantMessageUI.Enable();
			_instantMessageUI.AddNarrativeMessage(message);
		}
	}
}
