/*
 * Builds, for each portal (a URL plus a section name), an episode source and a book loader and
 * stores the pair in SourceMap under that portal. Each loader gets its own LoginController, which
 * logs in with the stored username and password whenever a login GUI is requested, and logs
 * failures. Both loaders register one deserializer type for the "graphic-novel" and "pelrimex"
 * content keys. The book deserializer receives the episode source, so the episode source must be
 * built first and books are read against that portal's episodes.
 */
using System.Collections.Generic;
using ZALVITIX.Core;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Authentication;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Assets;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.IO;
using ZALVITIX.GraphicNovelClient.DebugConsole;

namespace ZALVITIX.GraphicNovelClient
{
    public class GamebookSources
    {
        /// <summary>
        /// Value equality over Url and SectionName lets a Portal serve as a dictionary key.
        /// GetHashCode dereferences both fields, so a Portal with a null Url or SectionName throws
        /// when hashed.
        /// </summary>
        public struct Portal
        {
            public string Url;
            public string SectionName;

            public Portal(string url, string name)
            {
                Url = url;
                SectionName = name;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Portal))
                {
                    return false;
                }

                var p = (Portal)obj;
                // String == is ordinal and case-sensitive, so portals differing only in letter
                // case are different keys.
                return p.Url == Url && p.SectionName == SectionName;
            }

            public override int GetHashCode()
            {
                // Combines the two string hashes as (13*7 + url)*7 + section. For example, hashes
                // 1 and 2 give 13*7+1 = 92, then 92*7+2 = 646; large values wrap around under C#'s
                // default unchecked arithmetic.
                int hash = 13;
                hash = (hash * 7) + Url.GetHashCode();
                hash = (hash * 7) + SectionName.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Holds the episode source and the book loader built for one portal; the book loader was
        /// created with this same episode source.
        /// </summary>
        public struct Source
        {
            public IEpisodeSource Episode;
            public GamebookBookLoader Book;
        }

        readonly string _username;
        readonly string _password;
        readonly IEpisodeCacheWriter _episodeCacheWriter;
        readonly EpisodeFileReader _episodeReader;
        readonly AssetManager _assetManager;
        readonly AssetPackageRepository _assetPackageRepository;

        /// <summary>
        /// Assigned only in the constructor; entries are added through
        /// AddToSourcesAndLoadersWithType.
        /// </summary>
        public IDictionary<Portal, Source> SourceMap { get; private set; }

        /// <summary>
        /// When no username or password is supplied, both default to fixed preview values.
        /// </summary>
        public GamebookSources(IEpisodeCacheWriter episodeCacheWriter,
         EpisodeFileReader fileReader,
         AssetManager assetManager,
         AssetPackageRepository repository,
         string username = "PREVIEW_USERNAME",
         string password = "PREVIEW_PASSWORD")
        {
            _assetManager = assetManager;
            _assetPackageRepository = repository;
            _episodeCacheWriter = episodeCacheWriter;
            _episodeReader = fileReader;
            _username = username;
            _password = password;
            SourceMap = new Dictionary<Portal, Source>();
        }

        public void AddToSourcesAndLoadersWithType(Portal portal)
        {
            string url = portal.Url;
            var source = new Source();
            source.Episode = GetGamebookPortalEpisodeSource(url);
            source.Book = GetGamebookBookLoader(url, source.Episode);
            // Dictionary.Add throws ArgumentException for a portal already present, so each portal
            // can be registered only once.
            SourceMap.Add(portal, source);
        }

        public void AddStagingAndDevelopSources()
        {
            // Registers the two predefined portals from GamebookConstants.PortalType, in
            // staging-then-develop order.
            AddToSourcesAndLoadersWithType(GamebookConstants.PortalType.Staging);
            AddToSourcesAndLoadersWithType(GamebookConstants.PortalType.Develop);
        }

        GamebookPortalEpisodeSource GetGamebookPortalEpisodeSource(string targetUrl)
        {
            var episodeLoginController = new LoginController();
            // The lambda captures this controller and the portal URL, so every login request from
            // this source uses the same credentials and target.
            episodeLoginController.LoginGuiRequested += () => episodeLoginController.Login(GetLoginData(targetUrl));
            episodeLoginController.LoginFailed += LoginController_LoginFailed;

            var episodeMetadataDeserializer = new JsonDeserializerGroup<IEnumerable<EpisodeMetadata>>();
            // "graphic-novel" and "pelrimex" content share the same metadata deserializer for this
            // portal URL.
            episodeMetadataDeserializer.SetDeserializer("graphic-novel",
             new GraphicNovelEpisodeMetadataDeserializer(targetUrl));

            episodeMetadataDeserializer.SetDeserializer("pelrimex",
             new GraphicNovelEpisodeMetadataDeserializer(targetUrl));

            var source = new GamebookPortalEpisodeSource(_episodeCacheWriter,
             _episodeReader,
             episodeLoginController,
             _assetManager,
             _assetPackageRepository,
             episodeMetadataDeserializer,
             120.0f);

            source.SetStrategy(tryToFetchLatest: false);
            return source;
        }

        GamebookBookLoader GetGamebookBookLoader(string targetUrl, IEpisodeSource episodeSource)
        {
            var bookLoginController = new LoginController();
            bookLoginController.LoginGuiRequested += () => bookLoginController.Login(GetLoginData(targetUrl));
            bookLoginController.LoginFailed += LoginController_LoginFailed;

            var bookDeserializer = new JsonDeserializerGroup<IEnumerable<Book>>();
            bookDeserializer.SetDeserializer("graphic-novel", new GamebookBookDeserializer(episodeSource));
            // Both content keys get a deserializer bound to the same episode source, so books of
            // either kind resolve episodes from this portal.
            bookDeserializer.SetDeserializer("pelrimex", new GamebookBookDeserializer(episodeSource));

            return new GamebookBookLoader(bookLoginController, bookDeserializer, 120.0f);
        }

        void LoginController_LoginFailed(string errorMessage)
        {
            UnityEngine.Debug.Log("Login failed: " + errorMessage);
        }

        /// <summary>
        /// Built anew for each login request from the username and password given to the
        /// constructor.
        /// </summary>
        GamebookPortalLoginData GetLoginData(string url)
        {
            return new GamebookPortalLoginData()
            {
                TargetUrl = url,
                Username = _username,
                Password = _password
            };
        }
    }
}
