/*
 * Tears down an in-game reading session and returns the player to the platform screen. The
 * constructor collects the UI, stage and chapter controllers and throws ArgumentNullException for
 * most of them. The ending-collection controller is optional; when given, it is handed the episode
 * playback controller. ExitInGame reads whether the current chapter is completed, raises
 * ExitGameEvent with that chapter and saves its state. It then calls HideInGameUI, which hides or
 * resets each UI and stage controller, stops and unloads the episode, and releases unused assets
 * last.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Events;
using ZALVITIX.Core.Extensions;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.Components;
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovelClient.UI;
using PELRIMEX;
using PELRIMEX.Adapter;

namespace ZALVITIX.GraphicNovelClient.Control 
{

	public class InGameController
	{
		/// <summary>
		/// Raised by ExitInGame with the current chapter, before its state is saved and the
		/// controllers are reset. It is not raised when there is no current chapter.
		/// </summary>
		public event Action<Chapter> ExitGameEvent;
		
		private readonly PELRIMEXEpisodePlaybackController _episodePlaybackController;
		private readonly MainMessageUIController _mainMessageUIController;
		private readonly ImageMessageUIController _imageMessageUIController;
		private readonly NotificationMessageUIController _notificationMessageUIController;
		private readonly TextChoiceUIController _textChoiceUIController;
		private readonly ImageChoiceUIController _imageChoiceUIController;
		private readonly TextInputUIController _textInputUIController;
		private readonly GraphicNovelCharacterController _charactercontroller;
		private readonly LocationController _locationController;
		private readonly ChapterInGameController _chapterInGameController;
		private readonly IdleReminderUIController _idleReminderUIController;
		private readonly EndingCollectionUIController _endingCollectionUIController;

		public InGameController(PELRIMEXEpisodePlaybackController episodePlaybackController, 
								MainMessageUIController mainMessageUIController,
								ImageMessageUIController imageMessageUIController,
								NotificationMessageUIController notificationMessageUIController,
								TextChoiceUIController textChoiceUIController,
								ImageChoiceUIController imageChoiceUIController,
								TextInputUIController textInputUIController,
								GraphicNovelCharacterController characterController,
								LocationController locationController,
								ChapterInGameController chapterInGameController,
								IdleReminderUIController idleReminderUIController,
								EndingCollectionUIController endingCollectionUIController)
		{
			_episodePlaybackController = episodePlaybackController;
			_mainMessageUIController = mainMessageUIController;
			_imageMessageUIController = imageMessageUIController;
			_notificationMessageUIController = notificationMessageUIController;
			_textChoiceUIController = textChoiceUIController;
			_imageChoiceUIController = imageChoiceUIController;
			_textInputUIController = textInputUIController;
			_charactercontroller = characterController;
			_locationController = locationController;
			_chapterInGameController = chapterInGameController;
			_idleReminderUIController = idleReminderUIController;
			_endingCollectionUIController = endingCollectionUIController;
			

			// The ending-collection controller is optional; when present it gets the playback
			// controller here so it can work with the running episode.
			if (_endingCollectionUIController != null)
			{
				_endingCollectionUIController.SetEpisodePlaybackController(_episodePlaybackController);
			}
			
			CheckDependency(episodePlaybackController, "episodePlaybackController");
			CheckDependency(mainMessageUIController, "mainMessageUIController");
			CheckDependency(imageMessageUIController, "imageMessageUIController");
			CheckDependency(notificationMessageUIController, "notificationMessageUIController");
			CheckDependency(textChoiceUIController, "textChoiceUIController");
			CheckDependency(imageChoiceUIController, "imageChoiceUIController");
			CheckDependency(textInputUIController, "textInputUIController");
			CheckDependency(characterController, "characterController");
			CheckDependency(locationController, "locationController");
			CheckDependency(chapterInGameController, "chapterInGameController");
		}

		public void ExitInGame()
		{
			// Stays false when no chapter is loaded, so the platform is then shown as for an
			// unfinished chapter.
			bool chapterCompleted = false;
			
			if (_chapterInGameController.CurrentChapter != null)
			{
				chapterCompleted = _chapterInGameController.CurrentChapter.State == Chapter.ChapterState.Completed;
				
				if (ExitGameEvent != null)
				{
					// Raised while the chapter is still current, before SaveCurrentChapterState
					// and before the Reset in HideInGameUI.
					ExitGameEvent(_chapterInGameController.CurrentChapter);
				}
			}

			
			// Saved before HideInGameUI, whose call to _chapterInGameController.Reset comes later.
			_chapterInGameController.SaveCurrentChapterState();            
			HideInGameUI();
			
			PlatformInterfaceProvider.Interface.ShowPlatform(chapterCompleted);
		}


		/// <summary>
		/// Visible elements are hidden first, then the controllers are reset. The optional ending
		/// collection is skipped when absent.
		/// </summary>
		public void HideInGameUI()
		{
			_mainMessageUIController.Hide();
			_imageMessageUIController.Reset();
			_notificationMessageUIController.Reset();
			_textChoiceUIController.Reset();
			_imageChoiceUIController.Reset();
			_textInputUIController.Hide();
			_charactercontroller.HideCurrentCharacter();
			_charactercontroller.Reset();
			_locationController.HideCurrentLocation();
			_locationController.Reset();
			_chapterInGameController.Reset();
			_idleReminderUIController.Reset();
			if (_endingCollectionUIController != null)
			{
				_endingCollectionUIController.Hide();
			}
			
			// The null-conditional makes this a no-op when no LoadingBlocker instance exists.
			LoadingBlocker.Instance?.Hide(false);
			_episodePlaybackController.StopAndUnload();
            
            // Runs last, after the episode is stopped and unloaded and the controllers are reset,
            // so assets they let go of can be freed.
            Resources.UnloadUnusedAssets();
		}

		
		/// <summary>
		/// Throws ArgumentNullException carrying the parameter name, so a missing dependency fails
		/// at construction rather than later in ExitInGame or HideInGameUI.
		/// </summary>
		private void CheckDependency( object dependency, string name )
		{
			if( dependency == null )
			{
				throw new ArgumentNullException( name );
			}
		}
	}

}
