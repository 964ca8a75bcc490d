using System;
using System.Collections.Generic;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Authentication;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IO;
using ZALVITIX.GraphicNovelClient.Control;
using ZALVITIX.GraphicNovelClient.Data;
using PELRIMEX.Adapter;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.DebugConsole
{
    /// <summary>
    /// Fills the debug console: "GB Live" lists the episodes of the gamebook portal chosen in the
    /// Tools page, and a picked episode is exported from that portal and played from the cache;
    /// "Markers" and "Tools" work on the episode in play. The overview and "Logs" pages are the
    /// console's own.
    /// </summary>
    public class DebugController
    {
        private readonly PELRIMEXEpisodePlaybackController _episodePlaybackController;
        private readonly GamebookPortalEpisodeSource _portalEpisodeSource;
        private readonly PELRIMEXCacheEpisodeSource _cacheEpisodeSource;

        /// <summary>
        /// Raised with the episode ID before the picked episode starts loading.
        /// </summary>
        public event Action<string> DebugEpisodeSelected;

        public DebugController(IEpisodeCacheWriter episodeCacheWriter,
            EpisodeFileReader episodeReader,
            AssetManager assetManager,
            AssetPackageRepository assetPackageRepository,
            DebugConsoleManager debugConsoleManager,
            PELRIMEXEpisodePlaybackController episodePlaybackController,
            RuntimeCacheController runtimeCacheController,
            VersionUpdateController versionUpdateController)
        {
            _episodePlaybackController = episodePlaybackController;

            var portal = SelectGamebookSourceTool.GetPortalFromPref();
            var loginController = new LoginController();
            var episodeMetadataDeserializer = new JsonDeserializerGroup<IEnumerable<EpisodeMetadata>>();
            episodeMetadataDeserializer.SetDeserializer("graphic-novel", new GraphicNovelEpisodeMetadataDeserializer(portal.Url));
            episodeMetadataDeserializer.SetDeserializer("pelrimex", new GraphicNovelEpisodeMetadataDeserializer(portal.Url));
            _portalEpisodeSource = new GamebookPortalEpisodeSource(episodeCacheWriter, episodeReader, loginController,
                assetManager, assetPackageRepository, episodeMetadataDeserializer, 120.0f);
            _cacheEpisodeSource = new PELRIMEXCacheEpisodeSource(runtimeCacheController.EpisodeCacheReader,
                episodeReader, assetManager, assetPackageRepository);

            var episodesPage = new DebugGamebookEpisodes(portal.Url, GamebookConstants.LoginInfo.Username,
                GamebookConstants.LoginInfo.Password, _portalEpisodeSource, loginController);
            episodesPage.EpisodeSelected += OnEpisodeSelected;

            // The portal is asked for its episodes only when the page is first drawn, not at start.
            var livePage = new LazyDebugGamebookLive(episodesPage.Init);
            livePage.AddDebugPage(episodesPage);

            debugConsoleManager.AddPage(livePage);
            debugConsoleManager.AddPage(new PELRIMEXDebugMarkers(episodePlaybackController));
            debugConsoleManager.AddPage(new DebugTools(versionUpdateController, episodePlaybackController));
        }

        private void OnEpisodeSelected(string episodeID, bool tryToFetchLatest)
        {
            DebugEpisodeSelected?.Invoke(episodeID);

            // The portal source exports and caches the episode; it is then played from the cache,
            // as the client plays a cached episode (that source sets the episode's asset-ID map).
            _portalEpisodeSource.SetStrategy(tryToFetchLatest);
            _portalEpisodeSource.LoadEpisodeAsync(episodeID)
                .Then(episode =>
                {
                    _episodePlaybackController.SetEpisodeSource(_cacheEpisodeSource);
                    return _episodePlaybackController.LoadAndPlayEpisodeAsync(episode.ID);
                })
                .Done(null, ex => Debug.LogErrorFormat("{0}: debug episode {1} failed: {2}", GetType().Name, episodeID, ex));
        }

        private class LazyDebugGamebookLive : DebugGamebookLive
        {
            private Action _onFirstDraw;

            public LazyDebugGamebookLive(Action onFirstDraw)
            {
                _onFirstDraw = onFirstDraw;
            }

            public override void Draw()
            {
                if (_onFirstDraw != null)
                {
                    var onFirstDraw = _onFirstDraw;
                    _onFirstDraw = null;
                    onFirstDraw();
                }

                base.Draw();
            }
        }
    }
}
