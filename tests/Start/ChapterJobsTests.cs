/*
 * Plays the host's example book from the start through a scripted Session, one test per
 * graphic-novel feature, and checks the resulting screen text, the recorded server requests and
 * some private engine state. StartChapter must run first: it points the shared Session output at
 * this test's writer, opens a session over DataFolder, runs an optional hook and starts the client
 * scenes. Run then feeds typed commands in order and returns the screen lines afterwards. The
 * command prefixes are cumulative, so each one replays the previous one and adds steps. Dispose
 * puts the static Session settings and backend back afterwards, so one test's changes do not carry
 * into the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AdminServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZALVITIX.Core.Audio;

namespace Tests.Start
{
    /// <summary>
    /// The graphic-novel jobs, each run from the start as a user runs it: the host's
    /// scenes and example book, typed commands, the screen text.
    /// </summary>
    public class ChapterJobsTests : EngineTest
    {
        // The sample chapter, played up to a point (see host/example: chapter1/episode.json).
        private static readonly string[] ToNameInput = Repeat("tap", 7).Concat(new[] { "wait 1", "tap" }).ToArray();
        /// <summary>
        /// Replays the name entry, then the photo, the letter and its confirm, ending at the first
        /// text choice. That is 9 + 5 = 14 commands; SaveAndResume takes the first 12 of them,
        /// which stops on the photo.
        /// </summary>
        private static readonly string[] ToChoice = ToNameInput.Concat(new[] { "type Ann", "click confirmButton", "tap", "click Close", "click confirmButton" }).ToArray();
        /// <summary>
        /// Answers the choice, then waits out the location cross-fades between taps until the gift
        /// picker is up.
        /// </summary>
        private static readonly string[] ToGift = ToChoice.Concat(new[] { "click Yes, let's go!", "tap", "wait 3", "tap", "wait 3", "tap" }).ToArray();
        /// <summary>
        /// Picks and confirms the first gift, which leads on to the outfit picker.
        /// </summary>
        private static readonly string[] ToOutfit = ToGift.Concat(new[] { "click option1", "click Give it" }).ToArray();
        /// <summary>
        /// Picks the second outfit, confirms it by its "Blue coat" label and taps on into the
        /// messenger scene.
        /// </summary>
        private static readonly string[] ToChat = ToOutfit.Concat(new[] { "click option2", "click Blue coat", "tap", "tap" }).ToArray();
        /// <summary>
        /// Four taps step through the messenger until the phone call rings.
        /// </summary>
        private static readonly string[] ToCall = ToChat.Concat(Repeat("tap", 4)).ToArray();
        /// <summary>
        /// Accepts the call and answers "See you tomorrow!", then taps and waits through to the
        /// chapter-end popup. Inserting a step into any earlier prefix shifts every later one, so
        /// all the prefixes from that point on must be checked again.
        /// </summary>
        private static readonly string[] ToEnd = ToCall.Concat(new[] { "click acceptBtn", "tap", "tap", "click See you tomorrow!", "wait 3", "tap", "tap", "wait 3", "tap" }).ToArray();

        /// <summary>
        /// Collects everything Session writes while Session.Out points here. The loading test
        /// searches it for "(loading)" lines that the screen no longer shows.
        /// </summary>
        private readonly StringWriter _shown = new StringWriter();
        /// <summary>
        /// Set by StartChapter and read by Run and Routes. A second StartChapter call replaces it
        /// with a fresh session.
        /// </summary>
        private Session _session;

        /// <summary>
        /// Session.Out, Session.SettleSeconds and AdminBackendServer.Current are static. Without
        /// this reset, a redirected writer, the shortened settle time from the narration test or a
        /// backend with changed versions would leak into later tests in the same process.
        /// </summary>
        public override void Dispose()
        {
            Session.Out = Console.Out;
            Session.SettleSeconds = 0.5f;
            AdminBackendServer.Current = null;
            base.Dispose();
        }

        private static string[] Repeat(string command, int times)
        {
            return Enumerable.Repeat(command, times).ToArray();
        }

        /// <summary>
        /// The hook runs after the session exists but before ClientScenes.Start, so wrapped native
        /// calls, seeded book states or changed backend versions are already in place when loading
        /// begins.
        /// </summary>
        private Session StartChapter(Action<Session> beforeStart = null, string book = "host/example/book.json")
        {
            Session.Out = _shown;
            _session = new Session(DataFolder);
            beforeStart?.Invoke(_session);
            ClientScenes.Start(_session, Session.RepoPath(book));
            return _session;
        }

        /// <summary>
        /// Commands are applied in order, and the screen is read only once, after the last one.
        /// Screens in between are never returned; an empty call returns the current screen.
        /// </summary>
        private List<string> Run(params string[] commands)
        {
            foreach (var command in commands) _session.Command(command);
            return ScreenText.Lines();
        }

        /// <summary>
        /// Finds the scene's ClientInstaller and reads its private _episodePlaybackController field
        /// to reach the episode now playing. The cast throws if that episode is of another type.
        /// </summary>
        private PELRIMEX.Adapter.PELRIMEXEpisode Episode()
        {
            var installer = UnityEngine.Object.FindObjectOfType<ZALVITIX.GraphicNovelClient.ClientInstaller>();
            return (PELRIMEX.Adapter.PELRIMEXEpisode)Host.Fields.Get<PELRIMEX.Adapter.PELRIMEXEpisodePlaybackController>(installer, "_episodePlaybackController").CurrentEpisode;
        }

        /// <summary>
        /// Request keys in the order the fake server received them, trimmed. The loading test
        /// compares their positions, and IndexOf gives -1 for a route that was never called.
        /// </summary>
        private List<string> Routes()
        {
            return _session.App.Server.Requests.Select(r => r.Key.Trim()).ToList();
        }

        [Fact]
        public void Loading_ShowsProgressAfterAskingTheNativeAppForTheSaveAndCachesTheEpisode()
        {
            // Starts as true, so the assertion below fails unless the hook actually saw the save
            // request being made.
            bool packagesCachedWhenAsked = true;
            StartChapter(session =>
            {
                // Keeps the previous native handler and forwards every call to it, so the wrapper
                // only observes and changes nothing.
                var app = Engine.AndroidCall;
                Engine.AndroidCall = (type, method, args) =>
                {
                    // Records whether the street background package was already on disk at the
                    // moment the save was requested.
                    if (method == "httpRequest" && (string)args[0] == "play/get-game-states")
                        packagesCachedWhenAsked = File.Exists(Path.Combine(Application.persistentDataPath, "AssetPackages", "pk-img-bg-street"));
                    return app(type, method, args);
                };
            });

            Assert.True(Routes().IndexOf("play/get-game-states") < Routes().IndexOf("play/save-chapter-states"));
            // Together with the file check below, this shows the save was fetched before the
            // package was cached, not the other way round.
            Assert.False(packagesCachedWhenAsked);
            var progress = _shown.ToString().Split('\n').Where(l => l.Contains("(loading)")).ToList();
            // The pattern accepts 1 to 99 only: "0%" fails the leading [1-9], and "100%" fails
            // because a third digit stands where the % must be. So at least one partial progress
            // value was shown.
            Assert.Contains(progress, l => l.Contains("Loading Chapter ...") && System.Text.RegularExpressions.Regex.IsMatch(l, "percentText: [1-9][0-9]?%"));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "AssetPackages", "pk-img-bg-street")));
            Assert.Contains("messageLabel: Rain falls on the quiet street.", ScreenText.Lines());
            // Nodes that two branches lead to are ordered once, so the prepared span reaches on.
            var order = Episode().AssetPackagesNodeList.Select(n => n.ID).ToList();
            // Equal to its distinct version only when no node ID appears twice.
            Assert.Equal(order.Distinct(), order);
            // Asking for a package that is cached already settles at once.
            var manager = Singleton<PELRIMEXAssetPackageDownloadManager>.Instance;
            // Reads the manager's private cache reader to get the already-cached entry to pass
            // back in.
            var cached = Host.Fields.Get<ZALVITIX.Core.Data.IAssetPackageCacheReader>(manager, "_cacheReader").GetCachedAssetPackage("pk-img-bg-street");
            // CurState is read at once, without waiting, so the promise must already be resolved
            // when DownloadFileAsync returns.
            Assert.Equal(RSG.PromiseState.Resolved, ((RSG.Promise)manager.DownloadFileAsync("pk-img-bg-street", cached)).CurState);
        }

        [Fact]
        public void Narration_ShowsEachKindOfLineInTheMessageBox_TheFirstTapFinishesTheTextAndTheNextContinues()
        {
            StartChapter();
            // Each tap moves one line on: tutorial title, chapter info, an NPC with a headline,
            // the player, then an off-screen speaker.
            Assert.Contains("titleLabel: Tutorial", Run("tap"));
            var info = Run("tap");
            Assert.Contains("titleLabel: Chapter 1", info);
            Assert.Contains("messageLabel: Meeting Leo", info);
            var npc = Run("tap");
            Assert.Contains("titleLabel: Leo", npc);
            Assert.Contains("headlineLabel: Phone", npc);
            Assert.Contains("titleLabel: Mia", Run("tap"));
            var offScreen = Run("tap");
            Assert.Contains("titleLabel: A voice", offScreen);
            Assert.Contains("messageLabel: Leo! Come here!", offScreen);

            Assert.Contains("messageLabel: Leo runs off, then comes back a minute later.", Run("tap"));

            // A line reveals letter by letter: the first tap finishes it, the next goes on.
            Session.SettleSeconds = 0.35f;
            var revealing = Run("tap");
            // The line has begun but does not yet end with its last word, so it is caught
            // mid-reveal.
            Assert.Contains(revealing, l => l.StartsWith("messageLabel: He holds out") && !l.EndsWith("gone."));
            Assert.Contains("messageLabel: He holds out a small blue umbrella and asks you to keep it until tomorrow, when the rain will be gone.", Run("tap"));
            // Restored before the next tap so that line can settle fully; Dispose resets it as
            // well.
            Session.SettleSeconds = 0.5f;
            Assert.Contains("messageLabel: What is your name?", Run("tap"));
        }

        [Fact]
        public void Images_ShowAndContinueOnConfirm()
        {
            StartChapter();
            // Twelve steps in total, the same point SaveAndResume stops at: the photo with its
            // title.
            var photo = Run(ToNameInput.Concat(new[] { "type Ann", "click confirmButton", "tap" }).ToArray());
            Assert.Contains("image: picture pk-img-photo", photo);
            Assert.Contains("titleLabel: An old photo", photo);
            // A tap does not move past the photo; only its button does.
            Assert.Contains("image: picture pk-img-photo", Run("tap"));

            // Close replaces the photo with the letter.
            var letter = Run("click Close");
            Assert.Contains("image: picture pk-img-letter", letter);
            Assert.DoesNotContain("image: picture pk-img-photo", letter);

            // Confirming the letter clears it and continues to the question.
            var next = Run("click confirmButton");
            Assert.DoesNotContain("image: picture pk-img-letter", next);
            Assert.Contains("messageLabel: Will you come to the park with me?", next);
        }

        [Fact]
        public void Images_TwoOfTheSameKindInARowBothShow()
        {
            // The sample with its letter made a picture of the same kind as the photo before it.
            var book = TempFolder("book");
            foreach (var file in Directory.GetFiles(RepoPath("host/example"), "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(book, Path.GetRelativePath(RepoPath("host/example"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            var episode = Path.Combine(book, "chapter1", "episode.json");
            // Turns every "fullscreen-image" node into an "image" and gives the letter a title and
            // a confirm text, so both pictures are of the same kind and follow each other
            // directly.
            File.WriteAllText(episode, File.ReadAllText(episode).Replace("\"fullscreen-image\"", "\"image\"").Replace("\"i-letter\", \"referencedAssetProperties\": []}",
                "\"i-letter\", \"referencedAssetProperties\": []}, {\"type\": \"localized-text\", \"usage\": \"title\", \"textContentId\": \"t-photo-title\"}, {\"type\": \"localized-text\", \"usage\": \"confirm\", \"textContentId\": \"t-photo-ok\"}"));
            StartChapter(book: Path.Combine(book, "book.json"));
            Run(ToNameInput.Concat(new[] { "type Ann", "click confirmButton", "tap" }).ToArray());

            // The letter must still replace the photo even though both are the same kind.
            Assert.Contains("image: picture pk-img-letter", Run("click Close"));
            // The next Close moves past the letter to the question.
            Assert.Contains("messageLabel: Will you come to the park with me?", Run("click Close"));
        }

        [Fact]
        public void Characters_EnterWithAnEmotionAndLeave()
        {
            StartChapter();
            // The first two taps are narration, so Leo has not yet entered.
            Assert.DoesNotContain("nameLabel: Leo", Run("tap", "tap"));
            var leo = Run("tap");
            Assert.Contains("nameLabel: Leo", leo);
            // He enters with the emotion set on his line.
            Assert.Contains("currentEmotionLabel: Happy", leo);
            var mia = Run("tap");
            // The player character is built from a body picture plus an outfit picture.
            Assert.Contains("baseRenderer: picture pk-img-mia-body", mia);
            Assert.Contains("outfitRenderer: picture pk-img-outfit-red", mia);
            // Two taps later Leo has left the scene.
            Assert.DoesNotContain("nameLabel: Leo", Run("tap", "tap"));
        }

        [Fact]
        public void Locations_ChangeWithTheirTransitionAndZone()
        {
            StartChapter();
            var locations = UnityEngine.Object.FindObjectOfType<ZALVITIX.GraphicNovel.Control.LocationController>();
            Assert.Contains(ScreenText.Lines(), l => l.EndsWith("picture pk-img-bg-street"));

            // One tap after the answer the cross-fade is still running, so the park and the street
            // both show.
            var crossFading = Run(ToChoice.Concat(new[] { "click Yes, let's go!", "tap" }).ToArray());
            Assert.Contains("spriteRenderer: picture park", crossFading);
            Assert.Contains(crossFading, l => l.EndsWith("picture pk-img-bg-street"));
            // Three seconds finish the transition; the street is gone and the park opens on its
            // left zone.
            var park = Run("wait 3");
            Assert.DoesNotContain(park, l => l.EndsWith("picture pk-img-bg-street"));
            Assert.Equal("left", locations.CurrentLocation.CurrentZone.ID);

            Assert.Contains("messageLabel: There is a gift stand by the gate.", Run("tap"));
            // The next line moves the camera to the park's right zone.
            Assert.Equal("right", locations.CurrentLocation.CurrentZone.ID);
        }

        [Fact]
        public void Audio_PlaysAndStopsOnItsSources()
        {
            StartChapter();
            var start = ScreenText.Lines();
            // Ambient sound and music start with the chapter.
            Assert.Contains("sound Ambient: pk-au-rain", start);
            Assert.Contains("sound Music: pk-au-theme", start);
            Assert.Contains("sound SFX: pk-au-door", Run("tap", "tap", "tap"));

            // Three taps are already done, so skipping the first three commands of ToGift
            // continues from the same point. One extra second lets the audio changes settle; the
            // rain stops while the theme goes on.
            var gift = Run(ToGift.Skip(3).Concat(new[] { "wait 1" }).ToArray());
            Assert.DoesNotContain("sound Ambient: pk-au-rain", gift);
            Assert.Contains("sound Music: pk-au-theme", gift);
        }

        [Fact]
        public void TextChoice_HidesUnavailableOptions_AndATimedOptionSelectsItself()
        {
            StartChapter();
            var choice = Run(ToChoice);
            Assert.Contains("label: Yes, let's go!", choice);
            Assert.Contains("label: Buy Leo a coffee first.", choice);
            // An option whose condition is not met is left out of the list.
            Assert.DoesNotContain("label: I know your secret.", choice);

            // Nine seconds in, the choice is still open.
            Assert.Contains("label: Yes, let's go!", Run("wait 9"));
            // One more second passes the ten-second mark, the timed option selects itself and the
            // story moves on.
            var timedOut = Run("wait 1");
            Assert.DoesNotContain("label: Yes, let's go!", timedOut);
            Assert.Contains("messageLabel: Leo walks beside you in silence.", timedOut);
        }

        [Fact]
        public void ImageChoice_SelectsThenConfirms()
        {
            StartChapter();
            var gift = Run(ToGift);
            Assert.Contains("questionLabel: Pick a gift for Leo.", gift);
            Assert.Contains("image: picture pk-img-flower", gift);
            Assert.Contains("image: picture pk-img-book", gift);
            // Confirming is not offered until an option is selected.
            Assert.DoesNotContain("confirmLabel: Give it", gift);

            // Selecting an option brings up the confirm label.
            Assert.Contains("confirmLabel: Give it", Run("click option2"));

            Assert.Contains("questionLabel: Choose your outfit.", Run("click Give it"));
        }

        [Fact]
        public void CharacterCustomization_PicksAnOutfitThatTheCharacterThenWears()
        {
            StartChapter();
            var options = Run(ToOutfit);
            Assert.Contains("outfitImage: picture pk-img-outfit-red", options);
            Assert.Contains("outfitImage: picture pk-img-outfit-blue", options);

            // The confirm button carries the name of the selected outfit.
            Assert.Contains("confirmLabel: Blue coat", Run("click option2"));
            var wearing = Run("click Blue coat");
            Assert.Contains("messageLabel: How do I look, Leo?", wearing);
            // After confirming, the player's outfit renderer shows the chosen outfit.
            Assert.Contains("outfitRenderer: picture pk-img-outfit-blue", wearing);
        }

        [Fact]
        public void TextInput_AnEmptyEntryKeepsTheDefaultName()
        {
            StartChapter();
            // The field opens holding the default name.
            Assert.Contains("input inputfield: Mia", Run(ToNameInput));
            // Three spaces and nothing else count as an empty entry, so the default name stays.
            Assert.Contains("messageLabel: Nice to meet you, Mia!", Run("type   ", "click confirmButton"));
            // The modules left behind stop being updated; only the one now playing is.
            var updated = Host.Fields.Get<HashSet<ZALVITIX.Core.Modules.IModule>>(Host.Fields.Get<object>(Episode(), "_nodeGraph"), "_modulesToUpdate");
            Assert.Equal(new[] { "m-greet" }, updated.Select(m => m.ID));
        }

        [Fact]
        public void PremiumOption_ShowsItsPriceAndIsRefusedWhenTheNativeAppDoesNotCharge()
        {
            StartChapter();
            Assert.Contains("labelPremiumAmount: 5", Run(ToChoice));

            var refused = Run("click Buy Leo a coffee first.");
            // The premium click is the last request, and its body names the option being bought.
            var charge = JObject.Parse(_session.App.Server.Requests.Last().Value);
            Assert.Equal("game/premium", _session.App.Server.Requests.Last().Key);
            Assert.Equal("o-coffee", (string)charge["optionType"]);
            // Refused, the choice stays open with the question still shown.
            Assert.Contains("label: Buy Leo a coffee first.", refused);
            Assert.Contains("messageLabel: Will you come to the park with me?", refused);
        }

        [Fact]
        public void PremiumOption_AlreadyPurchasedIsFree()
        {
            // Seeds a saved state that lists o-coffee among the purchased premium options, before
            // the chapter loads it.
            StartChapter(session => session.App.Server.BookStates["book-sample"] = new JObject
            {
                { "gameId", "book-sample" }, { "savedEntityId", "book-sample" }, { "timestamp", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 60000 }, { "chapters", new JObject() },
                { "purchasedPremiumOptions", new JArray("o-coffee") }, { "unLockChapters", new JArray() }, { "playTime", 0 },
            });
            var choice = Run(ToChoice);
            Assert.Contains("label: Buy Leo a coffee first.", choice);
            // A purchased option shows no price.
            Assert.DoesNotContain("labelPremiumAmount: 5", choice);

            Assert.Contains("messageLabel: Leo walks beside you in silence.", Run("click Buy Leo a coffee first."));
            // Picking it goes straight on, with no charge request.
            Assert.DoesNotContain("game/premium", Routes());
        }

        [Fact]
        public void Messenger_ShowsItsMessagesOneTapAtATime()
        {
            StartChapter();
            var chat = Run(ToChat);
            Assert.Contains("bgImg: picture pk-img-chat-bg", chat);
            Assert.Contains("text: That evening, your phone buzzes.", chat);
            Assert.Contains("messageLabel: 1 new message", chat);
            Assert.DoesNotContain("text: Did you get home safe, Ann?", chat);

            Assert.Contains("text: Did you get home safe, Ann?", Run("tap"));
            Assert.Contains("text: Yes! Thanks for today.", Run("tap"));
            Assert.Contains("img: picture pk-img-photo", Run("tap"));
        }

        [Fact]
        public void PhoneCall_ShowsTheCallerAndItsOptions_AndHangingUpEndsIt()
        {
            StartChapter();
            var incoming = Run(ToCall);
            Assert.Contains("name: Leo", incoming);
            // Bracketed names are buttons on the screen.
            Assert.Contains("[acceptBtn]", incoming);
            Assert.Contains("[hangUpBtn]", incoming);

            Assert.Contains("textMessageText: Hey, it's Leo. I had fun today.", Run("click acceptBtn"));
            Assert.Contains("textMessageText: Me too!", Run("tap"));
            // The call's lines go one tap each until a reply option appears.
            Assert.Contains("label: See you tomorrow!", Run("tap"));

            // Hanging up instead of replying ends the call and removes the caller.
            var ended = Run("click hangUpBtn");
            Assert.DoesNotContain("name: Leo", ended);
            Assert.Contains("messageLabel: The call ends. The rain has stopped.", ended);
        }

        [Fact]
        public void ChapterEnd_ContinueAsksForTheNextChapter_AndQuitHandsBackToTheApp()
        {
            StartChapter();
            var end = Run(ToEnd);
            Assert.Contains("labelQuestion: 第1章已结束，是否继续阅读下一章？", end);
            // Reaching the end reports the finished chapter to the server.
            Assert.Contains("play/chapter-finished", Routes());

            // The popup's continue button asks the native app for the next chapter exactly once,
            // and chapter 2 then starts.
            Run("wait 1", "click buttonContinue", "wait 5");
            Assert.Equal(1, _session.App.NextChapterRequests);
            Assert.Contains("messageLabel: The next morning, the sun is out.", ScreenText.Lines());

            // Chapter 2's choice has a timed option that disables itself: when its time is up the
            // choice stays with the user.
            Assert.Contains("label: Let's go!", Run("tap", "wait 6"));
            var last = Run("click Let's go!", "tap", "tap", "tap", "tap");
            Assert.Contains("labelQuestion: 第2章已结束", last);
            // The last chapter's end popup has no continue button.
            Assert.DoesNotContain("[buttonContinue]", last);
            Run("click buttonQuit");
            // Quitting shows the platform once, with true, and the book's closing line is never
            // reached.
            Assert.Equal(new[] { true }, _session.App.PlatformShows);
            Assert.DoesNotContain("messageLabel: The end of the sample book.", ScreenText.Lines());
        }

        [Fact]
        public void SaveAndResume_ProgressIsSavedAndTheSameBookResumesThere()
        {
            StartChapter();
            // Twelve steps reach the photo; progress is saved along the way.
            Run(ToChoice.Take(12).ToArray());
            Assert.Contains("play/save-chapter-states", Routes());
            Run("quit");
            // The save is read after the session quits, and the chapter is stored as still
            // Playing.
            _session.Quit();
            var saved = (string)_session.App.Server.BookStates["book-sample"]["chapters"]["ch-1"]["currentState"];
            Assert.Equal("Playing", saved);

            // A second session over the same data resumes at the photo instead of at the opening
            // line.
            var again = StartChapter();
            Assert.Contains("titleLabel: An old photo", ScreenText.Lines());
            Assert.DoesNotContain("messageLabel: Rain falls on the quiet street.", ScreenText.Lines());
        }

        [Fact]
        public void Currency_AppBarShowsTheWallet_AndKeysRefillUpToTheSoftCap()
        {
            StartChapter();
            var premium = Run(ToChoice);
            // The app bar shows the wallet's premium amount over the choice.
            Assert.Contains("amountLabel: 10", premium);

            // After a minute the backend has refilled keys to 3, and the app bar label shows the
            // same number.
            Run("wait 60");
            var backend = AdminBackendServer.Current;
            Assert.Equal(3, backend.Wallet["VCKEY"]);
            var keys = Host.Fields.Get<Component>(UnityEngine.Object.FindObjectOfType<ZALVITIX.GraphicNovelClient.UI.AppBarUIController>(), "_keysUI");
            Assert.Equal("3", Host.Fields.Get<TMPro.TMP_Text>(keys, "_amountLabel").text);

            // Two more minutes bring no second refill event, and the count stays at 3.
            Run("wait 120");
            Assert.Single(backend.Events, e => e.Key == "WALLET_GenerateKeys");
            Assert.Equal(3, backend.Wallet["VCKEY"]);
        }

        [Fact]
        public void IdleReminder_ShowsAfterATextWaitsAndATapHidesIt()
        {
            StartChapter();
            // One tap shows a line; six seconds later there is still no reminder.
            Assert.DoesNotContain("tapToContinueLabel: Tippen zum Fortsetzen", Run("tap", "wait 6"));
            // One more second makes it appear.
            Assert.Contains("tapToContinueLabel: Tippen zum Fortsetzen", Run("wait 1"));
            // A tap hides it again.
            Assert.DoesNotContain("tapToContinueLabel: Tippen zum Fortsetzen", Run("tap"));
        }

        [Fact]
        public void SettingsAndBack_SoundGoesOffAndOn_AndBackClosesThePopup()
        {
            StartChapter();
            var settings = Run("click settingsButton");
            Assert.Contains("audioHeadlineLabel: Sound", settings);
            Assert.Contains("audioButtonLabel: On", settings);
            Assert.Contains("screenTitleLabel: 设置", settings);

            Assert.Contains("audioButtonLabel: Off", Run("click audioButton"));
            // Muting sets the audio mixer's MasterVolume to -80, which the wired-in mixer reports
            // back.
            Assert.True(AudioSettingsUtils.IsMuted);
            ((UnityEngine.Audio.AudioMixer)AutoWire.Art["UnityEngine.Audio.AudioMixer/_audioMixer"]).GetFloat("MasterVolume", out float muted);
            Assert.Equal(-80f, muted);
            Assert.Contains("audioButtonLabel: On", Run("click audioButton"));
            Assert.False(AudioSettingsUtils.IsMuted);

            // The popup's back button closes settings and returns to the chapter underneath.
            var back = Run("click backButton");
            Assert.DoesNotContain("audioHeadlineLabel: Sound", back);
            Assert.Contains("messageLabel: Rain falls on the quiet street.", back);
        }

        [Fact]
        public void BackKey_ClosesTheSettingsPopup_ThenGoesBackAsTheAppBarsBackButton()
        {
            StartChapter();
            Assert.Contains("audioHeadlineLabel: Sound", Run("click settingsButton"));
            // The back key closes the popup; half a second lets the close finish.
            var back = Run("back", "wait 0.5");
            Assert.DoesNotContain("audioHeadlineLabel: Sound", back);
            Assert.Contains("messageLabel: Rain falls on the quiet street.", back);
            // A second back key acts as the app bar's back button, and the chapter stays with no
            // exception caught.
            Assert.Contains("messageLabel: Rain falls on the quiet street.", Run("back"));
            Assert.Empty(Engine.CaughtExceptions);
        }

        [Fact]
        public void VersionCheck_AForcedUpdateIsPromptedOverTheLoadedChapterAndStays()
        {
            var local = ZALVITIX.Mobile.MobileAppSettings.Instance.GamesparksAPIVersion;
            // Sets both the current and the minimum supported version one above the local one, so
            // the local build is below the minimum.
            StartChapter(session => AdminBackendServer.Current.Versions = new JObject { { "GS_version", local + 1 }, { "GS_minSupportedVersion", local + 1 } });
            // The chapter still loads under it.
            Assert.Contains("messageLabel: Rain falls on the quiet street.", ScreenText.Lines());
            // After taps and a back key, the update prompt is showing.
            var shown = Run("tap", "tap", "back");
            Assert.Contains("headlineLabel: New version available", shown);
            Assert.Contains(shown, l => l.EndsWith("Your version is not up-to-date"));
        }

        [Fact]
        public void DebugConsole_APortalEpisodePicksAndPlays()
        {
            StartChapter();
            // Opens the console's live episode list; one second lets it load.
            Run("console", "click Debug", "click GB Live", "wait 1");
            // Picks the episode and allows up to forty seconds for it to load; no progress text
            // may be left once it is playing.
            Run("click A rainy day, a new friend.:", "wait 40");
            Assert.DoesNotContain(ScreenText.Lines(), l => l.StartsWith("percentText"));
            Assert.Contains("messageLabel: Rain falls on the quiet street.", ScreenText.Lines());
        }

        [Fact]
        public void DebugConsole_OpensWithPagesOfLiveData()
        {
            StartChapter();
            // The player name is entered first so the markers page has it to show.
            Run(ToNameInput.Concat(new[] { "type Ann", "click confirmButton" }).ToArray());
            Assert.Contains("gui: [Debug]", Run("console"));
            var logs = Run("click Debug");
            Assert.Contains("gui: [Markers]", logs);
            // The Debug page lists log lines alongside its tabs.
            Assert.Contains(logs, l => l.StartsWith("gui: [") && l.Contains("[Log]: "));

            var episodes = Run("click GB Live", "wait 1");
            // The live page shows the target server and the episodes found there.
            Assert.Contains("gui: [Target: https://books.example]", episodes);
            Assert.Contains("gui: [A rainy day, a new friend.: / Chapter 2]", episodes);
            Assert.Contains(Run("click Markers"), l => l.Contains("player name : Ann"));
            Run("click Tools");
            // The Tools page can open the ending collection and trigger the forced update prompt.
            Assert.Contains("title: 未收集", Run("click Open EndingCollectionUI"));
            Assert.Contains("headlineLabel: New version available", Run("click Trigger FORCE Update"));
        }

        [Fact]
        public void PlayStatistics_TapsAndReadingTimeAreSentToTheNativeApp()
        {
            StartChapter();
            // Three taps and one click on the top tap area, then the home button.
            Run("tap", "tap", "tap", "click tapAreaTop", "click homeButton");
            var playData = _session.App.Server.PlayData;
            // Every play-data report names the sample book.
            Assert.All(playData, sent => Assert.Equal("book-sample", (string)sent["gameId"]));
            // Across all reports the click counts add up to four, one for each of the three taps
            // and the tap-area click, and the last report carries at least one second of play
            // time.
            Assert.Equal(1 + 3, playData.Sum(sent => (int)sent["clickNum"]));
            Assert.True((int)playData.Last()["playTime"] >= 1);
        }
    }
}
