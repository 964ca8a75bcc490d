/*
 * Builds the client's whole object graph once, when this Unity component wakes. It creates the
 * asset, data, episode-reading, save-state, book-store, chapter and UI controllers and passes each
 * into the constructors of the ones that need it. It then subscribes handlers to their events, so
 * that book-store requests, episode loading and playback, currency updates and app-bar buttons
 * drive the game state machine and the UI. Several lambdas read fields that are assigned later in
 * Awake, so they depend on those fields being set before they are first called. Start, pause, quit
 * and destroy handle the app's lifecycle.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Audio;
using ZALVITIX.Core.Client;
using ZALVITIX.Core.Client.UI;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Components.Messages;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Episodes;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Schema;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.SaveState;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Audio;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.Control;
using ZALVITIX.GraphicNovel.PELRIMEX;
using ZALVITIX.GraphicNovel.IO;
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.GraphicNovelClient.Control;
using ZALVITIX.GraphicNovelClient.Data;
using ZALVITIX.GraphicNovelClient.DebugConsole;
using ZALVITIX.GraphicNovelClient.IO;
using ZALVITIX.GraphicNovelClient.UI;
using ZALVITIX.Mobile;
using ZALVITIX.Mobile.AdminBackend;
using ZALVITIX.Mobile.Data.CurrencyGeneration;
using ZALVITIX.Mobile.GameSparks;
using PELRIMEX;
using PELRIMEX.Adapter;
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace ZALVITIX.GraphicNovelClient
{
    /// <summary>
    /// MonoBehaviour whose Awake does all construction and wiring. Its serialized fields supply the
    /// scene objects and settings, and its private fields keep the objects that later lifecycle
    /// methods or public properties need.
    /// </summary>
    public class ClientInstaller : MonoBehaviour
    {
        /// <summary>
        /// Version number passed to VersionedPlayerPrefs.Init at the start of Awake.
        /// </summary>
        private const int _playerPrefsVersionNumber = 1;

        /// <summary>
        /// Passed to PELRIMEXEpisodeFileReader as the name of the episode configuration file.
        /// </summary>
        private const string _episodeConfigFileName = "episode-config.json";
        /// <summary>
        /// Resolved twice, once under the persistent data URL and once under the streaming assets
        /// URL, for the book store data source.
        /// </summary>
        private const string _bookStoreManifestFileName = "book-store.json";
        /// <summary>
        /// Resolved under both the persistent data and the streaming assets roots, giving two offer
        /// data sources that share one deserializer.
        /// </summary>
        private const string _offersManifestFileName = "offers.json";
        /// <summary>
        /// Loaded through Resources.Load, which takes a path without a file extension, and parsed
        /// as the JSON schema for episode deserialization.
        /// </summary>
        private const string _episodeJsonSchemaFileName = "episode-schema-v3";
        /// <summary>
        /// Resources path of the asset cast to MobileAppSettings in Awake.
        /// </summary>
        private const string _appSettingsFileName = "AppSettings";

        /// <summary>
        /// Receives the screen raycast blocker and the build number in Awake, and its GameObject is
        /// deactivated in Start.
        /// </summary>
        [SerializeField]
        private DebugConsoleManager _debugConsoleManager;

        [SerializeField, Header("Settings")]
        private GraphicNovelCharacterController.Settings _characterControllerSettings;

        /// <summary>
        /// Passed to the asset deserializer factory together with the asset package cache reader
        /// and writer.
        /// </summary>
        [SerializeField]
        private PlaceholderAssetDataSource _placeholderAssetDataSource;

        [SerializeField]
        private LanguageSettingsController.Settings _languageSettingsControllerSettings;

        [SerializeField]
        private CoreUIController.Settings _coreUIControllerSettings;

        /// <summary>
        /// This field and the popup settings below build two separate
        /// StackedOverlayWindowController instances, one for screens and one for popups.
        /// </summary>
        [SerializeField]
        private BaseOverlayWindowController.Settings _screenControllerSettings;

        [SerializeField]
        private BaseOverlayWindowController.Settings _popupControllerSettings;

        [SerializeField, Header("Audio UI Channels")]
        private AudioUIController.Settings _audioUIControllerSettings;

        [SerializeField, Header("Audio In Game Channels")]
        private AudioMessageController.Settings _audioMessageControllerSettings;

        [SerializeField, Header("Audio Mixer")]
        private AudioMixer _audioMixer;

        /// <summary>
        /// Receives the key and diamond values and the key generation time from the data
        /// controller. It also raises the home, shop, back, app and settings button events that
        /// Awake subscribes to.
        /// </summary>
        [SerializeField, Header("UI Controller")]
        private AppBarUIController _appBarUIController;

        [SerializeField]
        private MainMessageUIController _mainMessageUIController;

        [SerializeField]
        private InstantMessageUIController _instantMessageUIController;

        [SerializeField]
        private PhoneModeUIController _phoneModeUIController;

        [SerializeField]
        private NotificationMessageUIController _notificationMessageUIController;

        [SerializeField]
        private ImageMessageUIController _imageMessageUIController;

        [SerializeField]
        private TextChoiceUIController _textChoiceUIController;

        [SerializeField]
        private ImageChoiceUIController _imageChoiceUIController;

        [SerializeField]
        private CharacterCustomizationUIController _characterCustomizationUIController;

        [SerializeField]
        private TapToContinueUI _tapToContinueUIController;

        [SerializeField]
        private IdleReminderUIController _idleReminderUIController;

        [SerializeField]
        private TextInputUIController _textInputUIController;

        [SerializeField]
        private EndingCollectionUIController _endingCollectionUIController;

        /// <summary>
        /// When left unassigned in the inspector, Awake replaces it with
        /// PELRIMEXStatistics.Instance before subscribing it to chapter start and game exit.
        /// </summary>
        [SerializeField, Header("Statistics Controller")]
        private PELRIMEXStatistics _pelrimexStatistics;

        [SerializeField, Header("Stage Controller")]
        private StageController _stageController;

        [SerializeField]
        private LocationController _locationController;

        [SerializeField]
        private CharacterPlayableDirector _characterPlayableDirector;

        /// <summary>
        /// Handed to the AssetManager constructor.
        /// </summary>
        [SerializeField]
        private LocalAssetContentOverride _localAssetContentOverride;

        [SerializeField, Header("Social Login Prefabs")]
        private GameObject _gameCenterLoginPrefab;

        private InGameController _inGameController;
        private PELRIMEXEpisodePlaybackController _episodePlaybackController;
        /// <summary>
        /// Notified when the book store opens, when loading starts and when playback starts, and
        /// told when the app is left.
        /// </summary>
        private GameStateMachine _gameStateMachine;
        /// <summary>
        /// Fallback episode source, used by start and restart requests for any chapter whose own
        /// EpisodeSource is null.
        /// </summary>
        private IEpisodeSource _localEpisodeSource;
        private EpisodeFileReader _episodeReader;
        private AssetManager _assetManager;
        private DataController _dataController;
        private GraphicNovelCharacterController _characterController;
        private BookStoreController _bookStoreController;
        private BookJsonDeserializer _bookJsonDeserializer;
        private ChapterInGameController _chapterController;
        private BookSaveStateController _bookSaveStateController;
        private DebugController _debugController;
        private GameSparksServer _gameSparksServer;
        /// <summary>
        /// Set to a NullAudioUIController. The same instance is shared by every handler and
        /// listener below, and every UI sound in this file is played through it.
        /// </summary>
        private IAudioSFXPlayer _sfxPlayer;
        /// <summary>
        /// Kept as a field only so OnDestroy can dispose it.
        /// </summary>
        private AndroidBackwardsNavigationController _backwardsNavigationController;

        /// <summary>
        /// These three properties expose objects built in Awake, so they hold null until Awake has
        /// run.
        /// </summary>
        public BookStoreController bookStoreController => _bookStoreController;

        public BookJsonDeserializer bookJsonDeserializer => _bookJsonDeserializer;

        public InGameController InGameController => _inGameController;
        

        /// <summary>
        /// Objects are built in dependency order, each after the ones its constructor takes. All
        /// event subscriptions come last, once every object exists.
        /// </summary>
        private void Awake()
        {
           
            // Unity's default logger drops every message whose type ranks below Error.
            UnityEngine.Debug.unityLogger.filterLogType = LogType.Error;


            // Initialises the versioned player prefs with version 1 before any controller below is
            // built.
            VersionedPlayerPrefs.Init(_playerPrefsVersionNumber);

            // The single AssetManager shared by the episode deserializer factory, the cache
            // episode source, the playback controller, the gamebook sources and the debug
            // controller.
            _assetManager = new AssetManager(_localAssetContentOverride);
            _sfxPlayer = new NullAudioUIController();
            var stagingManager = new StagingManager();

            _gameSparksServer = new GameSparksServer();
            // Every admin backend request goes through this sender, which wraps _gameSparksServer.
            // The data controller, the downloadable deserializers, the version update controller
            // and the save state controller all share it.
            var adminBackendApiSender = new RemoteApiRequestSender(_gameSparksServer);
            var urlResolverDeserializer = new UrlResolverJsonDeserializer(adminBackendApiSender);
            // Supplies the cache readers and writers for downloadables, episodes and asset
            // packages. It is also registered later as one of the two loaders whose progress the
            // loading screen tracks.
            var runtimeCacheController = new RuntimeCacheController(urlResolverDeserializer);
            var offerDeserializer = new OfferJsonDeserializer(adminBackendApiSender, runtimeCacheController.DownloadableCacheReader, runtimeCacheController.DownloadableCacheWriter);
            // Both offer sources use the same deserializer and the "offers" key and differ only in
            // their root URL.
            LocalDataSource<Offer> localOfferDataSource = new LocalDataSource<Offer>(UrlUtils.GetPersistentDataUrl(_offersManifestFileName), offerDeserializer, "offers");
            LocalDataSource<Offer> streamingOfferDataSource = new LocalDataSource<Offer>(UrlUtils.GetStreamingAssetsUrl(_offersManifestFileName), offerDeserializer, "offers");
            // SetKeyGenerationTime is passed as a method group, so the data controller calls it on
            // this app bar instance.
            _dataController = new DataController(
                 _gameSparksServer,
                adminBackendApiSender,
                _appBarUIController.SetKeyGenerationTime);

            // The lambda reads _chapterController when it is invoked, not now. It returns the
            // current chapter only after that field is assigned further down in Awake.
            var premiumOptionManager = new PremiumOptionManager(_dataController, () => _chapterController.CurrentChapter);

            var gamebookCallbacks = new GamebookCallbacks();

            LanguageSettingsController languageSettingsController = new LanguageSettingsController(_languageSettingsControllerSettings);
            // The lambda reads _episodePlaybackController lazily. That field is assigned only
            // after the episode reader and source exist.
            var episodeDeserializerDependencies = new EpisodeDeserializerDependenciesProvider(() => _episodePlaybackController.CurrentEpisode);
            var pelriMexPremiumOptionManager = new PELRIMEXPremiumOptionManager(PlatformInterfaceProvider.Interface,() => this._chapterController.CurrentChapter);
            // The factory receives the shared GamebookCallbacks and AssetManager, plus both
            // premium option managers. GetPremiumTier is bound as a method group.
            var episodeJsonDeserializerFactory = new GraphicNovelEpisodeDeserializerFactory(
                episodeDeserializerDependencies, 
                gamebookCallbacks, 
                _assetManager,
                pelriMexPremiumOptionManager.GetPremiumTier, 
                premiumOptionManager, 
                pelriMexPremiumOptionManager);

            // Resources.Load returns null when no text asset has this name, and reading .text then
            // throws, so Awake stops before any later wiring happens.
            string schemaFileContents = Resources.Load<TextAsset>(_episodeJsonSchemaFileName).text;
            JsonSchema jsonSchema = JsonUtils.ParseJsonSchema(schemaFileContents);
            IEpisodeJsonDeserializer episodeJsonDeserializer = episodeJsonDeserializerFactory.CreateEpisodeDeserializer(jsonSchema);
            // The reader is created without deserializers. Its asset package, asset and episode
            // deserializers are assigned near the end of Awake, after the asset factory exists.
            _episodeReader = new PELRIMEXEpisodeFileReader(_episodeConfigFileName, gamebookCallbacks, languageSettingsController);
            var assetPackageRepository = new AssetPackageRepository();
            // Loads episodes from the runtime episode cache through _episodeReader and records
            // their asset packages in the shared repository.
            _localEpisodeSource = new PELRIMEXCacheEpisodeSource(
                runtimeCacheController.EpisodeCacheReader,
                _episodeReader, _assetManager, assetPackageRepository);

            // One serializer is registered per save-state type, and this single writer is later
            // handed to the book save state controller.
            JsonWriter jsonWriter = new JsonWriter();
            jsonWriter.SetSerializer(new EpisodeSaveStateJsonSerializer(), typeof(EpisodeSaveState));
            jsonWriter.SetSerializer(new KeyMarkerJsonSerializer(), typeof(KeyMarker));
            jsonWriter.SetSerializer(new AttributeJsonSerializer(), typeof(Core.Attribute));
            jsonWriter.SetSerializer(new AchievementMarkerJsonSerializer(), typeof(AchievementMarker));
            jsonWriter.SetSerializer(new TextMarkerJsonSerializer(), typeof(TextMarker));
            jsonWriter.SetSerializer(new AssetIdMarkerJsonSerializer(), typeof(AssetIdMarker));
            
            jsonWriter.SetSerializer(new GraphicNovelComponentSaveStateJsonSerializer(), typeof(GraphicNovelComponentSaveState));
            jsonWriter.SetSerializer(new GraphicNovelLocationSaveStateJsonSerializer(), typeof(GraphicNovelLocationSaveState));
            jsonWriter.SetSerializer(new BookSaveStateJsonSerializer(), typeof(BookSaveState));
            jsonWriter.SetSerializer(new ChapterSaveStateJsonSerializer(), typeof(ChapterSaveState));
            jsonWriter.SetSerializer(new BookSaveStateMetadataJsonSerializer(), typeof(BookSaveStateMetadata));
            jsonWriter.SetSerializer(new ChapterSaveStateMetadataJsonSerializer(), typeof(ChapterSaveStateMetadata));
            jsonWriter.SetSerializer(new LoopingAudioSaveStateJsonSerializer(), typeof(LoopingAudioSaveState));

            // Only two type keys are registered in this group: the graphic novel location state
            // and the looping audio state.
            JsonDeserializerGroup<Core.SaveState.ISaveStateItem> saveStateDeserializerGroup = new JsonDeserializerGroup<Core.SaveState.ISaveStateItem>(null);
            saveStateDeserializerGroup.SetDeserializer("graphic-novel-location-save-state", new GraphicNovelLocationSaveStateJsonDeserializer());
            saveStateDeserializerGroup.SetDeserializer("looping-audio-save-state", new LoopingAudioSaveStateJsonDeserializer());

            // Takes its marker deserializer from the episode deserializer factory. It is later
            // wrapped by the chapter and then the book save-state deserializers.
            var episodeSaveStateJsonDeserializer = new EpisodeSaveStateJsonDeserializer(
                new GraphicNovelComponentSaveStateJsonDeserializer(),
                saveStateDeserializerGroup,
                episodeJsonDeserializerFactory.GetMarkerDeserializer());

            // The playback controller shares the local episode source, the asset package
            // repository and the asset manager with the reader side. The StagingManager also feeds
            // the loading progress.
            _episodePlaybackController = new PELRIMEXEpisodePlaybackController(_localEpisodeSource, assetPackageRepository, _assetManager, stagingManager);

            // The ?. guards only a missing Settings object, giving a null ID in that case.
            // CurrentEpisode itself is read without a check when the function is called.
            Func<string> getPlayerCharacterIdLookupFunc = () => this._episodePlaybackController.CurrentEpisode.Settings?.PlayerCharacterID;

            // Builds the asset package and asset representation deserializers that are assigned to
            // _episodeReader near the end of Awake.
            var graphicNovelAssetDeserializerFactory = new GraphicNovelAssetDeserializerFactory( 
                episodeDeserializerDependencies, 
                assetPackageRepository,
                _placeholderAssetDataSource,
                runtimeCacheController.AssetPackageCacheReader,
                runtimeCacheController.AssetPackageCacheWriter,
                urlResolverDeserializer,
                getPlayerCharacterIdLookupFunc);

            IJsonDeserializer<IAssetPackage> assetPackageJsonDeserializer = graphicNovelAssetDeserializerFactory.CreateAssetPackageDeserializer();
            IJsonDeserializer<IAssetRepresentation> assetRepresentationJsonDeserializer = graphicNovelAssetDeserializerFactory.CreateAssetRepresentationDeserializer();
            _characterController = new GraphicNovelCharacterController(_characterControllerSettings, _characterPlayableDirector);

            // Wraps the same GamebookCallbacks instance that the episode factory and reader
            // received. Component listeners are attached to it near the end of Awake.
            var gamebookCallbacksListener = new GamebookCallbacksListener(gamebookCallbacks);

            //new instantctiants
            var audioMessageController = new AudioMessageController(_audioMessageControllerSettings);

            // This one handler is registered with both the main and the instant message
            // controllers, and it is also passed to the phone mode listener.
            var audioMessageHandler = new AudioMessageHandler(audioMessageController);
            var graphicNovelMessageController = new GraphicNovelMessageController();

            // Takes the instant and main message UIs plus the character controller.
            var instantMessageController = new InstantMessageController(_instantMessageUIController,
               _mainMessageUIController,
               _characterController);

            var phoneModeComponentListener = new PhoneModeComponentListener(_phoneModeUIController, audioMessageHandler);

            var textMessageHandler = new TextMessageHandler(
                _sfxPlayer,
                _mainMessageUIController,
                _notificationMessageUIController,
                _textChoiceUIController,
                _idleReminderUIController);

            var instantMessageHandler = new InstantMessageHandler(
                _sfxPlayer,
                _instantMessageUIController,
                _notificationMessageUIController);

            var imageMessageHandler = new Control.ImageMessageHandler(_imageMessageUIController, _mainMessageUIController);
            var characterMessageHandler = new CharacterMessageHandler(_characterController, _stageController);
            var locationTransitionController = new LocationTransitionMessageHandler(_locationController);

            // Screens and popups each get their own stack, and both stacks are combined in
            // CoreUIController.
            var screenController = new StackedOverlayWindowController(_screenControllerSettings);
            var popupController = new StackedOverlayWindowController(_popupControllerSettings);

            CoreUIController coreUIController = new CoreUIController(_coreUIControllerSettings, screenController, popupController, _appBarUIController);
            // The back key goes through coreUIController alone, which walks its popups, screens
            // and windows itself.
            _backwardsNavigationController = new AndroidBackwardsNavigationController();
            _backwardsNavigationController.RegisterBackwardsNavigator(coreUIController);

            // Handles the purchase succeeded and failed events of the data controller, which are
            // subscribed further down.
            var iapResultController = new IAPResultController(coreUIController, _sfxPlayer);
            // Shared by the debug controller, the episode format checks and the episode load
            // finished handler.
            var versionUpdateController = new VersionUpdateController(coreUIController, adminBackendApiSender);
            var choiceComponentListener = new ChoiceComponentListener(
                _sfxPlayer,
                _textChoiceUIController,
                _imageChoiceUIController,
                _characterCustomizationUIController,
                _mainMessageUIController,
                _appBarUIController,
                _idleReminderUIController,
                _characterController,
                premiumOptionManager);
            var inputComponentListener = new InputComponentListener(
                _sfxPlayer,
                _textInputUIController,
                _mainMessageUIController);

            // Driven by the StagingManager's show and refresh asset events, which are subscribed
            // further down.
            var showAssetDelegator = new ShowAssetDelegator(_locationController, _characterController, audioMessageController);

            var downloaderFactory = new PELRIMEXDownloaderFactory();

            // A deserializer chain: the chapter deserializer is wrapped by the book deserializer,
            // which is wrapped by the book store data deserializer. All of them share the same
            // sender and downloadable cache.
            ChapterJsonDeserializer chapterDeserializer = new ChapterJsonDeserializer(adminBackendApiSender, 
                runtimeCacheController.DownloadableCacheReader, 
                runtimeCacheController.DownloadableCacheWriter,
                downloaderFactory);

            _bookJsonDeserializer = new BookJsonDeserializer(chapterDeserializer, adminBackendApiSender, 
                runtimeCacheController.DownloadableCacheReader, 
                runtimeCacheController.DownloadableCacheWriter,
                downloaderFactory);

            BookStoreDataJsonDeserializer bookStoreDataDeserializer = new BookStoreDataJsonDeserializer(_bookJsonDeserializer);

            var nullRemoteBookStoreDataSource = new NullRemoteBookStoreDataSource();
            // The manifest is looked up under both persistent data and streaming assets, with a
            // null remote source.
            BookStoreDataSource bookStoreDataSource = new BookStoreDataSource(
                UrlUtils.GetPersistentDataUrl(_bookStoreManifestFileName),
                UrlUtils.GetStreamingAssetsUrl(_bookStoreManifestFileName),
                nullRemoteBookStoreDataSource,
                bookStoreDataDeserializer);

            // The save-state deserializer chain runs book → chapter → episode, and the metadata
            // deserializers nest the same way.
            var chapterSaveStateJsonDeserializer = new ChapterSaveStateJsonDeserializer(episodeSaveStateJsonDeserializer);
            var chapterSaveStateMetadataJsonDeserializer = new ChapterSaveStateMetadataJsonDeserializer();
            var bookSaveStateJsonDeserializer = new BookSaveStateJsonDeserializer(chapterSaveStateJsonDeserializer);
            var bookSaveStateMetadataJsonDeserializer = new BookSaveStateMetadataJsonDeserializer(chapterSaveStateMetadataJsonDeserializer);

            var saveStateController = new PELRIMEXSaveStateController(adminBackendApiSender, PlatformInterfaceProvider.Interface);

            // Episode sources under the section name "GamebookPreview". They write to the episode
            // cache and read through the shared reader and assets.
            var debugBookPortalSourceWithLoader =  new GamebookSources(
                runtimeCacheController.EpisodeCacheWriter,
                _episodeReader,
                _assetManager,
                assetPackageRepository,
                "GamebookPreview",
                "YOUR_GAMEBOOK_PREVIEW_KEY"
                );

            // The portal stored in preferences decides which source and loader is added to the
            // gamebook sources before the book store controller receives them.
            var loadedPortal = SelectGamebookSourceTool.GetPortalFromPref();
            Debug.Log("GamebookProtalName:" + loadedPortal.SectionName);
            debugBookPortalSourceWithLoader.AddToSourcesAndLoadersWithType(loadedPortal);

            _bookSaveStateController = new BookSaveStateController(
                saveStateController,
                bookSaveStateJsonDeserializer,
                bookSaveStateMetadataJsonDeserializer,
                jsonWriter);

            // Receives the gamebook sources and the book store data source. It raises the open,
            // start, restart and invalid format events handled below.
            _bookStoreController = new BookStoreController(
                 debugBookPortalSourceWithLoader,
                 bookStoreDataSource,
                 coreUIController,
                 _dataController,
                 _bookSaveStateController,
                 _sfxPlayer);

            // Tracks loading progress from two registered loaders: the runtime cache controller
            // and the staging manager.
            LoadingProgressManager loadingProgressManager = new LoadingProgressManager();
            loadingProgressManager.RegisterLoader(runtimeCacheController);
            loadingProgressManager.RegisterLoader(stagingManager);

            BookLoadingScreenController bookLoadingScreenController = new BookLoadingScreenController(
                coreUIController,
                loadingProgressManager);

            // Once this field is assigned, the current-chapter lambdas built earlier for the two
            // premium option managers can return a chapter.
            _chapterController = new ChapterInGameController(
                _episodePlaybackController,
                _bookSaveStateController,
                coreUIController,
                _dataController,
                _sfxPlayer);

            _inGameController = new InGameController(
                _episodePlaybackController,
                _mainMessageUIController, 
                _imageMessageUIController,
                _notificationMessageUIController,
                _textChoiceUIController,
                _imageChoiceUIController,
                _textInputUIController,
                _characterController,
                _locationController,
                _chapterController,
                _idleReminderUIController,
                _endingCollectionUIController);

            // FirstTimeState receives the in-game and book store states along with the save state
            // controller. All four states are then given to the state machine.
            var inGameState = new InGameState(_bookStoreController, _chapterController);
            var bookStoreState = new BookStoreState(_bookStoreController);
            var loadingState = new LoadingState();
            var firstTimeState = new FirstTimeState(inGameState, bookStoreState, _bookSaveStateController);

            _gameStateMachine = new GameStateMachine(inGameState, bookStoreState, loadingState, firstTimeState);

            // The as cast yields null when the asset is missing or has another type, and the next
            // line would then throw.
            var mobileAppSettings = Resources.Load(_appSettingsFileName) as MobileAppSettings;
            mobileAppSettings.SetMobileDisplaySettings();

            // The debug console shares the screen controller's raycast blocker.
            _debugConsoleManager.SetRaycastBlocker(_screenControllerSettings.RaycastBlocker);
            _debugConsoleManager.SetBuildNumber(mobileAppSettings.BuildNumber);  
            _debugController = new DebugController(
                runtimeCacheController.EpisodeCacheWriter,
                _episodeReader,
                _assetManager,
                assetPackageRepository,
                _debugConsoleManager,
                _episodePlaybackController,
                runtimeCacheController,
                versionUpdateController);

            // The blocker is built from the location controller and the character director. It is
            // passed to the tap controller with the main message controller and UI.
            var tapToContinueBlocker = new TapToContinueBlocker(_locationController, _characterPlayableDirector);
            var tapToContinueController = new TapToContinueController(_sfxPlayer, graphicNovelMessageController, _mainMessageUIController, tapToContinueBlocker);
            ClientSettingsController clientSettingsController = new ClientSettingsController(coreUIController, _appBarUIController, _sfxPlayer);

            // The three deserializers are set only now, after both factories exist. The reader has
            // none until this point.
            _episodeReader.AssetPackageJsonDeserializer = assetPackageJsonDeserializer;
            _episodeReader.AssetJsonDeserializer = assetRepresentationJsonDeserializer;
            _episodeReader.EpisodeJsonDeserializer = episodeJsonDeserializer;
            // Phone mode is registered with this listener on this line and on the last
            // registration line below.
            gamebookCallbacksListener.RegisterComponentListener(graphicNovelMessageController);
            gamebookCallbacksListener.RegisterComponentListener(instantMessageController);
            gamebookCallbacksListener.RegisterComponentListener(phoneModeComponentListener);
            gamebookCallbacksListener.RegisterComponentListener(choiceComponentListener);
            gamebookCallbacksListener.RegisterComponentListener(inputComponentListener);
            gamebookCallbacksListener.RegisterComponentListener(phoneModeComponentListener);

            // The main message controller handles text, image, audio, character and location
            // messages. The instant controller handles instant and audio messages.
            graphicNovelMessageController.RegisterMessageHandler(textMessageHandler);
            graphicNovelMessageController.RegisterMessageHandler(imageMessageHandler);
            graphicNovelMessageController.RegisterMessageHandler(audioMessageHandler);
            graphicNovelMessageController.RegisterMessageHandler(characterMessageHandler);
            graphicNovelMessageController.RegisterMessageHandler(locationTransitionController);
            instantMessageController.RegisterMessageHandler(instantMessageHandler);
            instantMessageController.RegisterMessageHandler(audioMessageHandler);
            

            // do before dependent class binding to events to ensure things get set
            _appBarUIController.SetKeys(_dataController.Keys);
            _appBarUIController.SetDiamonds(_dataController.Diamonds);
            
            // BookStoreOpening has two subscribers, and multicast delegates run in subscription
            // order. The state machine is therefore notified before _inGameController.ExitInGame,
            // which is added further down.
            _bookStoreController.BookStoreOpening += _gameStateMachine.OnEnterBookStore;
             // The started episode is ignored. Any playback start moves the state machine into the
             // in-game state.
             _episodePlaybackController.EpisodePlaybackStarted += (IEpisode episode) => _gameStateMachine.OnEnterInGame();
             bookLoadingScreenController.LoadingStarted += _gameStateMachine.OnEnterLoading;
            // A tap is passed to the tap controller first and then hides the idle reminder.
            _tapToContinueUIController.Tapped += tapToContinueController.OnTapReceived;
            _tapToContinueUIController.Tapped += _idleReminderUIController.Hide;
            _imageMessageUIController.Confirmed += graphicNovelMessageController.Continue;
            choiceComponentListener.OptionSelected += _chapterController.OnOptionSelected;
            // The premium-choice flag on CoreUIController is set while a premium choice is shown
            // and cleared when it is hidden.
            choiceComponentListener.PremiumChoiceDisplayed += (IChoiceComponent choice) => { coreUIController.IsPremiumChoiceActive = true; };
            choiceComponentListener.PremiumChoiceHidden += (IChoiceComponent choice) => { coreUIController.IsPremiumChoiceActive = false; };

            // A null chapter leaves both the book title and the loading screen unchanged.
            _chapterController.ChapterLoadStarted += (Chapter chapter) => {
                if(chapter != null)
                {
                    _appBarUIController.SetBookTitle(chapter.GetDisplayTitle());
                    bookLoadingScreenController.ShowBookLoadingScreen(chapter.Book);
                }
            };
            // Loading an episode shows the loading screen with no book, and finishing the load
            // hides it. The hide runs before the next handler because it was subscribed earlier.
            _episodePlaybackController.EpisodeLoadStarted += (string episode) => bookLoadingScreenController.ShowBookLoadingScreen(null);
            _episodePlaybackController.EpisodeLoadFinished += (IEpisode episode) => bookLoadingScreenController.HideBookLoadingScreen();
            // Once loading has finished, every window is closed, the app bar switches to in-game
            // mode and the stage is reset, so nothing from the book store stays on screen. The version
            // check runs after that, so an update prompt stays over the loaded chapter.
            _episodePlaybackController.EpisodeLoadFinished += (IEpisode episode) => {
                coreUIController.HideAllWindows();
                versionUpdateController.UpdateCurrentVersion();
                _appBarUIController.SetState(AppBarState.InGame);
                _stageController.ResetState();
            };

            // On each wake event the API utilities move to a new session.
            UnityRuntime.OnWake += GameSparksApiUtils.SetToNewSession;
            stagingManager.ShowAssetRequested += showAssetDelegator.ShowAsset;
            stagingManager.RefreshAssetRequested += showAssetDelegator.RefreshAsset;

            // Key and diamond changes go straight to the app bar, and each key generation plays
            // the currency sound whatever the amount.
            _dataController.KeysUpdated += _appBarUIController.OnKeysUpdated;
            _dataController.DiamondsUpdated += _appBarUIController.OnDiamondsUpdated;
            _dataController.UpdatedProperties += (ICurrencyGenerationProperties properties) => _appBarUIController.UpdateStoreSettings(properties);
            _dataController.PurchaseSucceeded += iapResultController.OnPurchaseSucceeded;
            _dataController.PurchaseFailed += iapResultController.OnPurchaseFailed;
            _dataController.KeysGenerated += (int amount) => { _sfxPlayer.Play(AudioConstants.UISounds.CurrencyGenerated.Key); };
            _bookStoreController.BookStoreOpening += _inGameController.ExitInGame;
            // StartChapterRequested has three subscribers, run in order: this source selection,
            // StartChapter, then statistics. The source is therefore set before the chapter
            // starts. For example, a chapter with a null EpisodeSource plays from
            // _localEpisodeSource.
            _bookStoreController.StartChapterRequested += (StartChapterArgs chapter) => 
            {
                if(chapter.Chapter.EpisodeSource != null)
                {
                    _episodePlaybackController.SetEpisodeSource(chapter.Chapter.EpisodeSource);
                }
                else
                {
                    _episodePlaybackController.SetEpisodeSource(_localEpisodeSource);
                }
            };          
            _bookStoreController.StartChapterRequested += _chapterController.StartChapter;
            // Unity's overloaded equality also treats a destroyed object as null, so in that case
            // the field falls back to the shared instance.
            if (_pelrimexStatistics == null)
            {
                _pelrimexStatistics = PELRIMEXStatistics.Instance;
            }
            _bookStoreController.StartChapterRequested += _pelrimexStatistics.OnChapterStarted;
            _inGameController.ExitGameEvent += _pelrimexStatistics.OnExitGame;

            // Restart uses the same source selection, subscribed before RestartChapter so that it
            // runs first.
            _bookStoreController.RestartChapterRequested += (StartChapterArgs chapter) =>
            {
                if (chapter.Chapter.EpisodeSource != null)
                {
                    _episodePlaybackController.SetEpisodeSource(chapter.Chapter.EpisodeSource);
                }
                else
                {
                    _episodePlaybackController.SetEpisodeSource(_localEpisodeSource);
                }
            };
            _bookStoreController.RestartChapterRequested += _chapterController.RestartChapter;
            // An invalid format reported by the book store always prompts for an update, while the
            // chapter controller's version below prompts only for a format that is too new.
            _bookStoreController.EpisodeFormatVersionWasInvalid += (string formatVersion) =>
            {
                versionUpdateController.OnVersionOutdated(VersionUpdateController.State.EpisodeFormatInvalid);
            };

            // Moving to the next chapter and hitting a chapter error both reopen the store. They
            // pass the chapter's book ID, or null when there is no chapter.
            _chapterController.StartNextChapterRequested += (Chapter chapter) =>
            {
                _bookStoreController.OpenBookStore(chapter != null ? chapter.Book.ID : null);
            };
            _chapterController.ChapterErrorEncountered += (Chapter chapter) =>
            {
                _bookStoreController.OpenBookStore(chapter != null ? chapter.Book.ID : null);
            };
            // An invalid format from the chapter controller reopens the store with no book. The
            // next handler then compares versions, for example prompting only when
            // CompareToCurrentVersion returns TooNew.
            _chapterController.EpisodeFormatVersionWasInvalid += (string formatVersion) =>
            {
                _bookStoreController.OpenBookStore(null);
            };
            _chapterController.EpisodeFormatVersionWasInvalid += (string formatVersion) => {
                if(EpisodeVersions.CompareToCurrentVersion(formatVersion) == EpisodeVersions.VersionComparison.TooNew)
                {
                    versionUpdateController.OnVersionOutdated(VersionUpdateController.State.EpisodeFormatInvalid);
                }
            };
            // The press sounds are subscribed before the action handlers, so for Home, Back and
            // Settings the sound plays first.
            _appBarUIController.HomeButtonClicked += () => _sfxPlayer.Play(AudioConstants.UISounds.Button.Press);
            _appBarUIController.DiamondShopButtonClicked += () => _sfxPlayer.Play(AudioConstants.UISounds.Button.Press);
            _appBarUIController.KeyShopButtonClicked += () => _sfxPlayer.Play(AudioConstants.UISounds.Button.Press);
            _appBarUIController.BackButtonClicked += () => _sfxPlayer.Play(AudioConstants.UISounds.Button.Press);
            _appBarUIController.SettingsButtonClicked += () => _sfxPlayer.Play(AudioConstants.UISounds.Button.Press);
            // The ?. gives a null book ID when there is no current chapter. Book itself is not
            // null-checked.
            _appBarUIController.HomeButtonClicked += () => _bookStoreController.OpenBookStore(_chapterController.CurrentChapter?.Book.ID);
            // The app button and the back button both go through the same backwards navigation on
            // CoreUIController.
            _appBarUIController.AppButtonClicked += () => coreUIController.TryNavigateBackwards();
            _appBarUIController.BackButtonClicked += () => coreUIController.TryNavigateBackwards();
            _appBarUIController.SettingsButtonClicked += () => clientSettingsController.OpenSettings();
            
            // Selecting a debug episode exits play, closes all windows, disables the app bar and
            // shows the loading screen with no book.
            _debugController.DebugEpisodeSelected += (episodeID) => { 
                _inGameController.ExitInGame();
                coreUIController.HideAllWindows();
                _appBarUIController.SetState(AppBarState.Disabled);
                bookLoadingScreenController.ShowBookLoadingScreen(null);
            };
        }

        /// <summary>
        /// Runs after Awake, so the debug console manager has already received its blocker and
        /// build number before it is hidden.
        /// </summary>
        private void Start()
        {
            _debugConsoleManager.gameObject.SetActive(false);
            // Binds the mixer's "MasterVolume" parameter for the audio settings.
            AudioSettingsUtils.SetMixer(_audioMixer, "MasterVolume");
        }

        /// <summary>
        /// Disposes the back-navigation controller that Awake created and registered with
        /// CoreUIController.
        /// </summary>
        private void OnDestroy()
        {
            _backwardsNavigationController.Dispose();
        }
        /// <summary>
        /// Pausing counts as leaving the app. Resuming only writes a log entry.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                OnLeaveApplication();
            }
            else
            {
                OnResumeApplication();
            }
        }
        /// <summary>
        /// Quitting notifies the state machine the same way pausing does.
        /// </summary>
        private void OnApplicationQuit()
        {
            OnLeaveApplication();
        }
        /// <summary>
        /// Leaving is forwarded only to the game state machine.
        /// </summary>
        private void OnLeaveApplication()
        {
            Debug.Log("OnLeaveApplication");
            _gameStateMachine.OnLeaveApplication();
        }
        private void OnResumeApplication()
        {
            Debug.Log("OnResumeApplication");
        }
    }
}
