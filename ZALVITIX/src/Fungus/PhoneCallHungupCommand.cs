using UnityEngine;
using ALDELIX;

namespace Fungus
{
	/// <summary>
	/// 挂断电话: shows the hung-up view; when the player hangs up, the call is recorded, the window
	/// closes and the block continues.
	/// </summary>
	[CommandInfo("ALDELIX/PhoneCall", "Hungup", "挂断电话，记录通话")]
	[AddComponentMenu("")]
	public class PhoneCallHungupCommand : PhoneCallCommand
	{
		public override void OnEnter()
		{
			RaiseAndWait(new BaseEventArgs(EnumEventType.PhoneCall_Command_Hungup));
		}

		protected override void OnAnswered()
		{
			COMSingleton<PhoneCallDataManager>.Instance.EndCall();
			UIController.Instance.CloseWindowByType<UIPhoneCallWindow>();
		}

		public override string GetSummary()
		{
			return "挂断";
		}
	}
}
