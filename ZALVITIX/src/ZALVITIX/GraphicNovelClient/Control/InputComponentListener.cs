/*
 * Answers text-input requests from input components by showing the text input UI. While a
 * component is listened to, each request with a text marker hides the main message and shows the
 * input prefilled with the marker's current value. On submit, the entered text is stored in the
 * marker before the request's callback is invoked.
 */
using UnityEngine;
using ZALVITIX.Core;
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovel.Components;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovelClient.UI;

namespace ZALVITIX.GraphicNovelClient.Control 
{
	public class InputComponentListener : BaseModuleComponentListener<IInputComponent>
	{
		private readonly TextInputUIController _textInputUIController;
		private readonly MainMessageUIController _mainMessageUIController;
		private readonly IAudioSFXPlayer _sfxPlayer;


		public InputComponentListener(IAudioSFXPlayer sfxPlayer, TextInputUIController textInputUIController, MainMessageUIController mainMessageUIController)
		{
			_textInputUIController = textInputUIController;
			_mainMessageUIController = mainMessageUIController;
			_sfxPlayer = sfxPlayer;
		}


		protected override void StartListening(IInputComponent component)
		{
			component.RequestingInput += Component_RequestingInput;
		}


		protected override void StopListening(IInputComponent component)
		{
			component.RequestingInput -= Component_RequestingInput;
			// Also hides the input UI, so an open prompt does not stay on screen after listening
			// stops.
			_textInputUIController.Hide();

		}


		private void Component_RequestingInput(MarkerInputRequest request)
		{
			// Only text markers are handled; for any other marker the error is logged and the
			// request's callback is not called.
			if( request.Marker is TextMarker == false )
			{
				Debug.LogError( $"Invalid marker type in {GetType()}: {request.Marker.GetType()}, ID={request.Marker.ID}" );
				return;
			}

			_mainMessageUIController.Hide();
			
			IMarker<string> textMarker = request.Marker as IMarker<string>;
			_textInputUIController.ShowTextInput(request.MessageText, textMarker.Value, _sfxPlayer, (input) =>
			{ 
				// Written before the callback, so whatever continues the story already sees the
				// new value.
				textMarker.Value = input;
				request.InputReceivedCallback();
			} );
		}
	}

}
