/*
 * Declares a view for inline and full image messages that can be hidden, exposes its game object,
 * and reports confirm button clicks through an event.
 */
using System;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Messages;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.UI
{
	public interface IImageMessageUI
	{
		event Action ConfirmButtonClicked;

		void ShowImageMessage( ImageMessage message );
		void ShowFullImageMessage( FullImageMessage message );
		void Hide();

		GameObject GameObject { get; }
	}
}
