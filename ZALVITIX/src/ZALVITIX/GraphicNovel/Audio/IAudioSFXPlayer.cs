/*
 * Declares a UI sound-effect player with one Play overload for each UISounds enum, and an event
 * that hands subscribers the AudioSource that started playing.
 */
using System;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Audio
{
	public interface IAudioSFXPlayer
	{
		event Action<AudioSource> StartedPlayingSFX;

		void Play( AudioConstants.UISounds.Button id );
		void Play( AudioConstants.UISounds.CurrencyGenerated id );
		void Play( AudioConstants.UISounds.Jingle id );
		void Play( AudioConstants.UISounds.PurchaseConfirmation id );
		void Play( AudioConstants.UISounds.Show id );
	}
}
