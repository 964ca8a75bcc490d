/*
 * Drives the instant-message screen for instant-message components. StartListening shows the
 * component's background, hides the main message and the current character, subscribes to the
 * component's events and makes it the current component. The UI click handler forwards Continue to
 * that current component. Messages the component asks to display go through ShowMessage, which
 * passes them to every registered handler, then to every logger, then to ShowMessageEvent.
 * StopListening or Reset hides the screen and drops the current component.
 */
using System;
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Client;
using ZALVITIX.GraphicNovel.Components;
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovelClient.UI;

namespace ZALVITIX.GraphicNovelClient.Control 
{

	public class InstantMessageController : BaseModuleComponentListener<IInstantMessageComponent>
	{
		private readonly InstantMessageUIController _uiController;
		private readonly MainMessageUIController _mainMessageUIController;
		private readonly GraphicNovelCharacterController _characterController;
		
		private List<IMessageHandler> _messageHandlers;
		private List<IMessageLogger> _messageLoggers;
		private IInstantMessageComponent _currentComponent;
		
		public event Action<IMessage> ShowMessageEvent;

		
		public InstantMessageController(InstantMessageUIController uiController, MainMessageUIController mainMessageUIController, GraphicNovelCharacterController characterController)
		{
			_uiController = uiController;
			_mainMessageUIController = mainMessageUIController;
			_characterController = characterController;

			// Clicks on the instant-message UI advance whichever component is current; with none,
			// Continue does nothing.
			_uiController.SetOnClickEvent(Continue);

			_messageHandlers = new List<IMessageHandler>();
			_messageLoggers = new List<IMessageLogger>();
		}


		protected override void StartListening(IInstantMessageComponent component)
		{
			// A background already set on the component is shown at once; later changes arrive
			// through SetBackgroundImageEvent.
			if (component.BackgroundImage != null)
			{
				OnSetBackgroundEvent(component.BackgroundImage);
			}
			component.SetBackgroundImageEvent += OnSetBackgroundEvent;
			
			_mainMessageUIController.Hide(); //Should be closed, but making sure
			_characterController.HideCurrentCharacter();
			component.RequestDisplayMessageEvent += OnRequestDisplayMessage;
			_currentComponent = component;
		}


		protected override void StopListening(IInstantMessageComponent component)
		{
			component.SetBackgroundImageEvent -= OnSetBackgroundEvent;
			_uiController.HideScreen();
			
			component.RequestDisplayMessageEvent -= OnRequestDisplayMessage;
			_currentComponent = null;
		}


		public void RegisterMessageHandler(IMessageHandler messageHandler)
		{
			// Duplicates are ignored, so registering the same handler twice still sends each
			// message to it once.
			if (_messageHandlers.Contains(messageHandler) == false)
			{
				_messageHandlers.Add(messageHandler);
			}
		}
		
		public void RegisterMessageLogger(IMessageLogger messageLogger)
		{
			if (_messageLoggers.Contains(messageLogger) == false)
			{
				_messageLoggers.Add(messageLogger);
			}
		}

		
		public void ShowMessage(IMessage message, bool reverse = false)
		{
			// Every handler is offered the message. The result of TryHandleMessage is not checked,
			// so one handler accepting the message does not stop the others.
			foreach (IMessageHandler messageHandler in _messageHandlers)
			{
				messageHandler.TryHandleMessage(message, reverse);
			}

			LogDisplayedMessage(message);

			if (ShowMessageEvent != null)
			{
				ShowMessageEvent(message);
			}
		}


		private void OnSetBackgroundEvent(IImageAssetInstance image)
		{
			// A null image passes a null sprite to the screen.
			_uiController.ShowScreenWithBackground(image?.Sprite);
		}


		public void Continue()
		{
			if (_currentComponent != null)
			{
				_currentComponent.Continue();
			}
		}

		
		public void Reset()
		{
			if (_currentComponent != null)
			{
				// StopListening already clears _currentComponent. The guard makes Reset with no
				// active component do nothing.
				StopListening(_currentComponent);
				_currentComponent = null;

			}
		}

		
		private void OnRequestDisplayMessage(IMessage message)
		{
			ShowMessage(message);
		}

		private void LogDisplayedMessage(IMessage message)
		{
			foreach (IMessageLogger logger in _messageLoggers)
			{
				logger.LogMessage(message);
			}
		}

		
	}
}
