using ALDELIX;

namespace Fungus
{
	/// <summary>
	/// A step of a phone call: it raises its PhoneCall_Command_* event for the phone-call window and
	/// continues the block when the window answers with PhoneCall_UI_Continue.
	/// </summary>
	public abstract class PhoneCallCommand : Command
	{
		protected void RaiseAndWait(BaseEventArgs args)
		{
			Singleton<ALDELIX.EventDispatcher>.Instance.AddListener(EnumEventType.PhoneCall_UI_Continue, OnContinue);
			Singleton<ALDELIX.EventDispatcher>.Instance.TriggerEvent(args);
		}

		private void OnContinue(BaseEventArgs args)
		{
			Singleton<ALDELIX.EventDispatcher>.Instance.RemoveListener(EnumEventType.PhoneCall_UI_Continue, OnContinue);
			OnAnswered();
			Continue();
		}

		/// <summary>
		/// Runs when the window has answered, before the block continues.
		/// </summary>
		protected virtual void OnAnswered()
		{
		}
	}
}
