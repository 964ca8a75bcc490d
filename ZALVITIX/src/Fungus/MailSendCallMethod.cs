/*
 * Fungus command that fills a Mail with its receiver, text and sender and delivers it to a UI
 * object through SendMessage, then keeps the block waiting. Unlike the receive command, its
 * inspector defaults leave the receiver empty and set a sender. Two timers are started by name:
 * one delivers the mail after delay, the other closes it after showTime. A Mail event on the
 * shared dispatcher ends the wait early by cancelling the close timer.
 */
using UnityEngine;
using ALDELIX;

namespace Fungus
{
	/// <summary>
	/// Calls a method on a game object using the GameObject.SendMessage() system.
	/// </summary>
	[CommandInfo("ALDELIX/Mail",
	             "MailSend",
	             "Calls a named method on a GameObject using the GameObject.SendMessage() system.")]
	[AddComponentMenu("")]
	public class MailSendCallMethod : Command
	{
		[Tooltip("Target monobehavior which contains the method we want to call")]
		[SerializeField] protected GameObject targetObject;

		[Tooltip("Name of the method to call")]
		[SerializeField] protected string methodName = "MailSendCallBack";

		[Tooltip("Delay (in seconds) before the method will be called")]
		[SerializeField] protected float delay;

		[Tooltip("接收邮件人的姓名")]
		[SerializeField] protected string receiveName = string.Empty;

		[Tooltip("邮件内容")]
		[TextArea(5,10)]
		[SerializeField]protected string desc = string.Empty;

		[Tooltip("发送邮件人的姓名")]
		[SerializeField]protected string sendName = "altenia";

		[Tooltip("邮件显示时间")]
		[SerializeField]protected float showTime = 5f;

		private Mail mail;

		protected EventDispatcher eventDispatcher;

		protected virtual void CallTheMethod()
		{
			targetObject.SendMessage(methodName, mail, SendMessageOptions.DontRequireReceiver);
		}

		#region Public members

		public override void OnEnter()
		{
			if (targetObject == null)
			{
				// When no target is assigned, the canvas is located by name or instantiated from
				// Resources and given that name.
				targetObject = GameObject.Find(Tags.UICanvas);
				if (targetObject == null)
				{
					targetObject = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>(PrefabPath.UI_CANVAS));
					targetObject.name = Tags.UICanvas;
				}
			}

			if(mail == null)
			{
				mail = new Mail();
			}

			// A per-command id, e.g. block "Start" with ItemId 7 yields "Start_7".
			mail.commondId = ParentBlock.BlockName + "_" + ItemId;
			mail.receiveName = receiveName;
			mail.desc = desc;
			mail.sendName = sendName;

			eventDispatcher = FungusManager.Instance.EventDispatcher;
			// Registered before the early exit below, so an event can still arrive after the block
			// has continued.
			eventDispatcher.AddListener<Mail>(OnContinue);
			if (targetObject == null || methodName.Length == 0)
			{
				Continue();
				return;
			}

			// A zero delay delivers the mail at once instead of scheduling a timer.
			if(Mathf.Approximately(delay,0))
			{
				CallTheMethod();
			}
			else
			{
				Invoke("CallTheMethod",delay);
			}

			// Timed from entry, so a delay longer than showTime closes the mail before it is
			// delivered.
			Invoke("ContinueDelay",showTime);
		}

		private void ContinueDelay()
		{

			// Receivers lacking OnClose are ignored because of DontRequireReceiver.
			targetObject.SendMessage("OnClose",SendMessageOptions.DontRequireReceiver);
			Continue();
		}

		private void OnContinue(Mail mail = null)
		{
			// A mail closed early stops its timer, which would otherwise close the next one.
			CancelInvoke("ContinueDelay");
			eventDispatcher.RemoveListener<Mail>(OnContinue);
			Continue();
		}

		public override string GetSummary()
		{
			return "江小白主动发送邮件";
		}

		public override Color GetButtonColor()
		{
			return new Color32(235, 191, 217, 255);
		}
		#endregion
	}
}
