/*
 * No-op audio player: every Play overload does nothing and StartedPlayingSFX is never raised, so
 * code that needs an IAudioSFXPlayer runs without producing sound.
 */
using ZALVITIX.GraphicNovel.Audio;
using UnityEngine;

namespace PELRIMEX.Adapter
{
	public class NullAudioUIController : IAudioSFXPlayer
	{
		public event System.Action<AudioSource> StartedPlayingSFX;
		
		public void Play(AudioConstants.UISounds.Button id)
		{
		}
		
		public void Play(AudioConstants.UISounds.CurrencyGenerated id)
		{
		}
		
		public void Play(AudioConstants.UISounds.Jingle id)
		{
		}
		
		public void Play(AudioConstants.UISounds.PurchaseConfirmation id)
		{
		}
		
		public void Play(AudioConstants.UISounds.Show id)
		{
		}
	}
}
