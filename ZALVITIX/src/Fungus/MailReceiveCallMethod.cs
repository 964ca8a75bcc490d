/*
 * Fungus command that builds a Mail from the inspector's receiver, text and sender, hands it to a
 * UI object by SendMessage, and holds the block until the mail closes. OnEnter finds or creates
 * the target, fills the Mail, subscribes OnContinue to Mail events and schedules two timed calls
 * by name. The block resumes when ContinueDelay fires after showTime, or earlier when a Mail event
 * reaches OnContinue.
 */
using UnityEngine;
using ALDELIX;

namespace Fungus
{
	/// <summary>
	/// Calls a method on a game object using the GameObject.SendMessage() system.
	/// </summary>
	[CommandInfo("ALDELIX/Mail",
	             "MailReceive",
	             "Calls a named method on a GameObject using the GameObject.SendMessage() system.")]
	[AddComponentMenu("")]
	public class MailReceiveCallMethod : Command
	{
		[Tooltip("Target monobehavior which contains the method we want to call")]
		[SerializeField] protected GameObject targetObject;

		[Tooltip("Name of the method to call")]
		[SerializeField] protected string methodName = "MailReceiveCallBack";

		[Tooltip("Delay (in seconds) before the method will be called")]
		[SerializeField] protected float delay;

		[Tooltip("接收邮件人的姓名")]
		[SerializeField] protected string receiveName = "altenia";

		[Tooltip("邮件内容")]
		[TextArea(5,10)]
		[SerializeField]protected string desc = string.Empty;

		[Tooltip("发送邮件人的姓名")]
		[SerializeField]protected string sendName = string.Empty;

		[Tooltip("邮件显示时间")]
		[SerializeField]protected float showTime = 5f;

		/// <summary>
		/// Created on the first entry and reused afterwards; each entry overwrites its fields.
		/// </summary>
		private ALDELIX.Mail mail;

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
				// Falls back to the object named Tags.UICanvas; a freshly created copy is renamed
				// so later lookups by that name find it.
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

			// Block name joined to item id, e.g. block "Intro" with ItemId 3 gives "Intro_3".
			mail.commondId = ParentBlock.BlockName + "_" + ItemId;
			mail.receiveName = receiveName;
			mail.desc = desc;
			mail.sendName = sendName;

			eventDispatcher = FungusManager.Instance.EventDispatcher;
			eventDispatcher.AddListener<Mail>(OnContinue);

			if (targetObject == null || methodName.Length == 0)
			{
				Continue();
				return;
			}

			if(Mathf.Approximately(delay,0))
			{
				CallTheMethod();
			}
			else
			{
				// Invoke finds methods by string name, so renaming CallTheMethod or ContinueDelay
				// breaks these timers without a compile error.
				Invoke("CallTheMethod",delay);
			}

			// showTime counts from entry, not from the delayed call: delay 2 with showTime 5
			// leaves the mail up about 3 seconds.
			Invoke("ContinueDelay",showTime);
		}

		private void ContinueDelay()
		{
			// Asks the target to close the mail before the block moves on.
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
			return "江小白收到邮件";
		}

		public override Color GetButtonColor()
		{
			return new Color32(235, 191, 217, 255);
		}
		#endregion
	}
}
