/*
 * Holds the saved entity ID and current book ID in private fields marked for Unity serialization,
 * with properties that read and write them directly.
 */
using ZALVITIX.Core.SaveState;

using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.SaveState
{
	[System.Serializable]
	public class GameStateMachineSaveState : ISaveStateItem
	{
		[SerializeField]
		private string _savedEntityID;

		[SerializeField]
		private string _currentBookID;

		public string SavedEntityID
		{
			get
			{
				return _savedEntityID;
			}

			set
			{
				_savedEntityID = value;
			}
		}

		public string CurrentBookID
		{
			get
			{
				return _currentBookID;
			}

			set
			{
				_currentBookID = value;
			}
		}
	}
}
