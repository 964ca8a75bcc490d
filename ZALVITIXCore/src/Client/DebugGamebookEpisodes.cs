/*
 * Debug page that lists the episodes an IEpisodeSource reports and raises EpisodeSelected when one
 * is picked. Init starts the asynchronous listing, and until its result arrives Draw shows a
 * connecting label. The page also answers the LoginController: when a login GUI is requested, it
 * logs in straight away with the URL, user name and password given to its constructor. Login
 * failures are only written to the Unity log.
 */
using ZALVITIX.Core.Authentication;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVITIX.Core.Client
{
    public class DebugGamebookEpisodes : BaseDebugPage
    {
        public event Action<string, bool> EpisodeSelected;

        /// <summary>
        /// The title embeds the target URL, so pages with different URLs can all be added to one
        /// parent page, which drops duplicate titles.
        /// </summary>
        public override string Title { get { return "Target: " + _targetUrl; } }

        Vector2 _scroll;
        string _targetUrl = string.Empty;
        readonly string _username;
        readonly string _password;
        readonly IEpisodeSource _episodeSource;
        readonly LoginController _loginController;
        IEnumerable<EpisodeMetadata> _episodeList;

        public DebugGamebookEpisodes(string targetUrl, string username, string password, IEpisodeSource episodeSource, LoginController loginController)
        {
            _targetUrl = targetUrl;
            _username = username;
            _password = password;
            _episodeSource = episodeSource;
            _loginController = loginController;
            // Subscribing in the constructor means the page handles login requests as soon as it
            // is built, before Init or Draw run.
            _loginController.LoginGuiRequested += LoginController_RequestLoginGuiEvent;
            _loginController.LoginFailed += LoginController_LoginFailed;
        }

        public void Init()
        {
            _episodeSource.ListAllAvailableEpisodesAsync()
                .Then(HandleEpisodeList);
        }

        public override void Draw()
        {
            // The child-page grid is drawn above the episode list.
            DrawCompleteDebugPage();
            if (_episodeList != null) {
                GUILayout.Label("GAMEBOOK LIVE EPISODES:", GUILayout.Height(40));
                _scroll = GUILayout.BeginScrollView(_scroll);
                foreach (var episode in _episodeList) {
                    GUILayout.BeginHorizontal("box");
                    // The name button passes true for tryToFetchLatest; the narrow R button beside
                    // it selects the same episode with false.
                    if (GUILayout.Button(episode.Name, GUILayout.Height(90))) {
                        OnEpisodeSelected(episode.ID, true);
                    }
                    if (GUILayout.Button("R", GUILayout.Height(90), GUILayout.MinWidth(60), GUILayout.MaxWidth(60))) {
                        OnEpisodeSelected(episode.ID, false);
                    }
                    GUILayout.EndHorizontal();
                }
                GUILayout.EndScrollView();
            } else {
                GUILayout.Label("CONNECTING TO GAMEBOOK...", GUILayout.Height(40));
            }
        }

        void LoginController_LoginFailed(string errorMessage)
        {
            Debug.Log("Login failed: " + errorMessage);
        }

        void LoginController_RequestLoginGuiEvent()
        {
            _loginController.Login(GetLoginData());
        }

        void HandleEpisodeList(IEnumerable<EpisodeMetadata> episodeList)
        {
            // The result is kept only when the source returned a List<EpisodeMetadata>; any other
            // sequence leaves _episodeList null, so Draw keeps showing the connecting label.
            _episodeList = episodeList as List<EpisodeMetadata>;
        }

        GamebookPortalLoginData GetLoginData()
        {
            GamebookPortalLoginData loginData = new GamebookPortalLoginData();
            loginData.TargetUrl = _targetUrl;
            loginData.Username = _username;
            loginData.Password = _password;
            return loginData;
        }

        private void OnEpisodeSelected(string episodeID, bool tryToFetchLatest)
        {
            if (EpisodeSelected != null) {
                EpisodeSelected(episodeID, tryToFetchLatest);
            }
        }
    }
}
