/*
 * Builds the Tools debug page from immediate-mode GUI controls. It can trigger both version-update
 * prompts, add, style and remove an FPS counter, and toggle the counter's memory and device
 * panels. It opens or closes the ending collection screen with the current episode's achievement
 * markers, and it chooses which gamebook portal index is stored in preferences. Draw runs on every
 * GUI pass, so a button acts on the pass it is clicked, and the button labels follow the counter's
 * current state. The portal choice is read from preferences on each pass and written only when the
 * grid selection changes.
 */
using UnityEngine;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Collections;
using CodeStage.AdvancedFPSCounter;
using ZALVITIX.Core.Data;

using Debug = UnityEngine.Debug;
using ZALVITIX.Core.Utils;
using System;
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Episodes;
using ZALVITIX.GraphicNovel.EpisodeRouting;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Parser.Episode;
using ZALVITIX.Core.Logging;
using ZALVITIX.Core.Episodes.States.Conditions;
using ZALVITIX.GraphicNovelClient.Control;
using ZALVITIX.GraphicNovelClient.UI;

namespace ZALVITIX.GraphicNovelClient.DebugConsole
{
    public class DebugTools : BaseDebugPage
    {
        readonly VersionUpdateController _versionController;
        public DebugTools(VersionUpdateController versionController, PELRIMEX.Adapter.PELRIMEXEpisodePlaybackController episodePlaybackController)
        {
            _versionController = versionController;
            _episodePlaybackController = episodePlaybackController;
        }

        public override string Title
        {
            get
            {
                return "Tools";
            }
        }

        PELRIMEX.Adapter.PELRIMEXEpisodePlaybackController _episodePlaybackController;
        /// <summary>
        /// Found in the scene on the first open and reused afterwards; closing does nothing until
        /// an open has run.
        /// </summary>
        EndingCollectionUIController _endingCollectionUIController = null;

        void OpenEndingCollectionUI()
        {
            IEpisode episode = _episodePlaybackController.CurrentEpisode;
            // Needs a current episode; all of its game state's markers are gathered, and only
            // achievement markers are passed to the ending screen.
            List<IMarker> markerList = new List<IMarker>((episode.GameState as IBaseContainer<IMarker>).GetAll());
            List<AchievementMarker> achievementMarkerList = new List<AchievementMarker>();
            foreach (IMarker marker in markerList)
            {
                if (marker is AchievementMarker)
                {
                    achievementMarkerList.Add(marker as AchievementMarker);
                }
            }

            if (_endingCollectionUIController == null)
            {
                // FindObjectOfType returns null when no active EndingCollectionUIController is in
                // the scene, so one must be present before Show is called.
                _endingCollectionUIController = UnityEngine.Object.FindObjectOfType<EndingCollectionUIController>();
            }
            _endingCollectionUIController.Show(achievementMarkerList);
        }

        void CloseEndingCollectionUI()
        {
            if (_endingCollectionUIController != null)
            {
                _endingCollectionUIController.Hide();
            }
        }

        /// <summary>
        /// Grid indices follow selStrings and SelectGamebookSourceTool: 0 is DevelopPELRIMEX, 1 is
        /// ProductPELRIMEX.
        /// </summary>
        int currSel = 0;
        /// <summary>
        /// The last index written to preferences. It starts at 0, so when the stored index is 1,
        /// the first pass sees a difference and writes 1 back.
        /// </summary>
        int prevSel = 0;
        readonly string[] selStrings = { "DevelopPELRIMEX", "ProductPELRIMEX"};

        public override void Draw()
        {
            if (GUILayout.Button("Trigger FORCE Update", GUILayout.Height(90)))
            {
                _versionController.OnVersionOutdated(VersionUpdateController.State.UpdateNeeded);
            }
            if (GUILayout.Button("Trigger Recommended Update", GUILayout.Height(90)))
            {
                _versionController.OnVersionOutdated(VersionUpdateController.State.UpdateAvailable);
            }

            if (AFPSCounter.Instance == null)
            {
                if (GUILayout.Button("Show FPS Counter", GUILayout.Height(90)))
                {
                    // AddToScene creates the counter. The instance is then styled, with FPS and
                    // memory labels at the upper right and device info at the lower right, which
                    // stays disabled until toggled below.
                    AFPSCounter.AddToScene();
                    var fpsCounter = AFPSCounter.Instance;
                    fpsCounter.AutoScale = true;
                    fpsCounter.FontSize = 24;
                    fpsCounter.LineSpacing = 1;
                    fpsCounter.CountersSpacing = 1;
                    fpsCounter.PaddingOffset = new Vector2(10, 150);
                    fpsCounter.BackgroundPadding = 15;

                    fpsCounter.fpsCounter.Anchor = CodeStage.AdvancedFPSCounter.Labels.LabelAnchor.UpperRight;
                    fpsCounter.memoryCounter.Anchor = CodeStage.AdvancedFPSCounter.Labels.LabelAnchor.UpperRight;
                    fpsCounter.deviceInfoCounter.Anchor = CodeStage.AdvancedFPSCounter.Labels.LabelAnchor.LowerRight;
                    fpsCounter.deviceInfoCounter.Enabled = false;
                }
            }
            else
            {
                if (GUILayout.Button("Hide FPS Counter", GUILayout.Height(90)))
                {
                    AFPSCounter.SelfDestroy();
                }

                // Checked again because the Hide button above calls SelfDestroy within this same
                // pass.
                if (AFPSCounter.Instance != null)
                {
                    if (!AFPSCounter.Instance.memoryCounter.Enabled)
                    {
                        if (GUILayout.Button("Show Memory Infomation", GUILayout.Height(45)))
                        {
                            AFPSCounter.Instance.memoryCounter.Enabled = true;
                        }
                    }
                    else
                    {
                        if (GUILayout.Button("Hide Memory Infomation", GUILayout.Height(45)))
                        {
                            AFPSCounter.Instance.memoryCounter.Enabled = false;
                        }
                    }
                    if (!AFPSCounter.Instance.deviceInfoCounter.Enabled)
                    {
                        if (GUILayout.Button("Show Detailed Device Infomation", GUILayout.Height(45)))
                        {
                            AFPSCounter.Instance.deviceInfoCounter.Enabled = true;
                        }
                    }
                    else
                    {
                        if (GUILayout.Button("Hide Detailed Device Infomation", GUILayout.Height(45)))
                        {
                            AFPSCounter.Instance.deviceInfoCounter.Enabled = false;
                        }
                    }
                }
            }

            if (GUILayout.Button("Open EndingCollectionUI", GUILayout.Height(90)))
            {
                OpenEndingCollectionUI();
            }
            if (GUILayout.Button("Close EndingCollectionUI", GUILayout.Height(90)))
            {
                CloseEndingCollectionUI();
            }

            GUILayout.BeginHorizontal(GUILayout.Height(90f), GUILayout.ExpandHeight(true));
            GUILayout.Label("Select Gamebook Source:");
            // Preferences are read on every pass, so a change made elsewhere shows up in the grid.
            currSel = SelectGamebookSourceTool.GetProtalIndex();
            // Two columns, one per portal; the grid returns the clicked index, or the current one
            // when nothing was clicked.
            currSel = GUILayout.SelectionGrid(currSel, selStrings, 2, GUILayout.Height(90));

            if (prevSel != currSel)
            {
                prevSel = currSel;
                // Writing only on change keeps the preference from being saved and logged on every
                // pass.
                SelectGamebookSourceTool.SetProtalIndex(currSel);
            }

            GUILayout.EndHorizontal();
        }
    }
}
