using UnityEngine;
using ALDELIX;

namespace Fungus
{
	/// <summary>
	/// 章节结束: records the end of the chapter being read, which moves the player's progress on
	/// and unlocks the next chapter when it is free or paid for, then continues.
	/// </summary>
	[CommandInfo("ALDELIX", "ChapterEnd", "章节结束，进入下一章节")]
	[AddComponentMenu("")]
	public class ChapterEnd : Command
	{
		public override void OnEnter()
		{
			COMSingleton<PlayerInfoController>.Instance.ChapterEnd(CommonData.chaperId);
			Continue();
		}

		public override string GetSummary()
		{
			return "章节结束";
		}
	}
}
