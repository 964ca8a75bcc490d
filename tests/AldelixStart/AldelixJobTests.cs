/*
 * End-to-end jobs driven by text commands through the session. Each test starts the game with
 * Start and feeds commands such as click, tap, wait, slide and open. It then checks the screen
 * lines, which look like "name: text", "[Button]" or "[Button] (disabled)". Many tests replay a
 * prefix of ReadToTheCallsEnd and rely on exactly where that prefix stops in the story. Payments
 * are checked only as "game/dedult" requests sent to the native app, with their diaPrice.
 * Persistence is checked by leaving through "Return to app" and coming back with "open".
 */
using System.IO;
using System.Linq;
using ALDELIX;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.AldelixStart
{
    /// <summary>
    /// Each job of the chat-story game run from its start with the user's commands.
    /// </summary>
    public class AldelixJobTests : AldelixStartTest
    {
        [Fact]
        public void MainMenuShowsBalancesAndTheCatsLineAndOpensItsPages()
        {
            var screen = Start();
            // A new player's two balances both read zero.
            Assert.Equal(2, screen.Count(line => line == "value: 0"));

            screen = Run("click Cat", "wait 1");
            // "desc: " is six characters, so a length above 12 means the cat's line holds at least
            // seven characters of text.
            Assert.Contains(screen, line => line.StartsWith("desc: ") && line.Length > 12);
            Assert.Contains("Label: Music", Run("click Settings"));
            Assert.Empty(Engine.CaughtExceptions);
        }

        [Fact]
        public void ReadingRunsTheChaptersStartBlockAndItsDialogsGoOnWithTaps()
        {
            Start();

            // Three seconds after Start, the first dialog line of the chapter is on screen.
            Assert.Contains("gui: 好久不见，欢迎回国。", Run("click Start", "wait 3"));
            Assert.Contains("gui: 今晚乐队有演出，你会来吗？", Run("tap"));
            // Two more taps reach the choice menu, whose options appear in brackets.
            var screen = Run("tap", "tap");
            Assert.Contains("gui: [当然会去]", screen);
            Assert.Contains("gui: [下次吧]", screen);
            Assert.Contains("Name: 李秋", Run("click 下次吧"));
            Assert.Empty(Engine.CaughtExceptions);
        }

        [Fact]
        public void ChapterListOpensAFreeChapterAndAPaidOneStaysLockedWhenUnpaid()
        {
            // A player who has read the first six chapters: chapter 7 (paid) is next.
            var info = new PlayerInfo { playerChapter = new PlayerChapter { chapterId = 7, chapters = ChaptersList.listChapters } };
            // Marks chapters 1 to 7 as shown and unlocks only the free ones, so chapter 7 is
            // visible but locked. The info object shares these chapter objects.
            foreach (var chapter in ChaptersList.listChapters.Where(c => c.chapterId <= 7))
            {
                chapter.isShow = true;
                chapter.isUnlocked = chapter.isFree;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ArchiveFile("playerInfo.json")));
            File.WriteAllText(ArchiveFile("playerInfo.json"), FullSerializerAPI.Serialize(typeof(PlayerInfo), info, false, true));
            Start();

            var screen = Run("click Chapters", "click Read");
            Assert.Contains("textChapterTitle: 口琴", screen);
            // Reading the locked chapter asks the native app to charge 10 diamonds, and the
            // chapter is still locked afterwards.
            Assert.Contains(Session.App.Server.Requests, request => request.Key == "game/dedult" && (int)JObject.Parse(request.Value)["diaPrice"] == 10);
            Assert.False(PlayerInfoController.Instance.GetChapterById(7).isUnlocked);

            // Chapter 1 is free and opens straight to its first line.
            screen = Run("click Previous page", "click 01.重逢", "click Read", "wait 3");
            Assert.Contains("gui: 好久不见，欢迎回国。", screen);
        }

        [Fact]
        public void AutoPlayReadsOnByItselfAndFastForwardSkipsToTheNextMenu()
        {
            Start();
            Run("click Start", "wait 3");

            // Auto play advances for 2.5 seconds with no taps, and its button switches to Stop
            // auto.
            var screen = Run("click Auto", "wait 2.5");
            Assert.Contains("gui: altenia", screen);
            Assert.Contains("Text: Stop auto", screen);
            Run("click Stop auto");

            // Skip, once confirmed, runs on to the next menu.
            screen = Run("click Skip", "click Yes");
            Assert.Contains("gui: [当然会去]", screen);
            // The time scale must be back to 1 once fast-forward stops at the menu.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void WechatShowsTheMessagesAndTheChosenOptionAndKeepsThemForThePhone()
        {
            Start();
            // The first ten commands end by choosing the reply option, and the Wechat chat shows
            // the contact's lines and the player's choice.
            var screen = Run(ReadToTheCallsEnd.Take(10).ToArray());
            Assert.Contains("contact: 你到了吗？", screen);
            Assert.Contains("contact: 演出八点开始。", screen);
            Assert.Contains("me: 马上到", screen);

            // Kept: the phone shows the history when the game is opened again.
            Run(ReadToTheCallsEnd.Skip(10).Concat(new[] { "wait 10", "click Return", "wait 1" }).ToArray());
            screen = Run("click Back", "click Return to app", "wait 1", "open", "click Phone", "click Wechat");
            Assert.Contains("Name: 李秋", screen);
            Assert.Contains("contact: 你到了吗？", screen);
            Assert.Contains("me: 马上到", screen);
        }

        [Fact]
        public void MailPopsUpInTheStoryWhichGoesOnWhenItClosesAndTheMailWindowListsBoth()
        {
            Start();
            // Thirteen commands end by opening the first new mail, whose text is shown.
            Assert.Contains("desc: 稿子下周一前交给我。", Run(ReadToTheCallsEnd.Take(13).ToArray()));
            // Closing the popup brings up the second mail.
            Assert.Contains("desc: 收到，按时交稿。", Run("click UIFungusMail", "click New mail"));
            // Closing the second mail lets the story reach the incoming call.
            Assert.Contains("[AnswerButton]", Run("click UIFungusMail"));

            // Answers, steps through the call and hangs up, then waits and returns to the main
            // page, where the mail window lists the received mail and, under Sent, the reply.
            var screen = Run("click Answer", "click Go on", "click Go on", "click Go on", "click Go on", "click Hang up", "wait 10",
                "click Return", "wait 1", "click Phone", "click Mail");
            Assert.Contains("desc: 稿子下周一前交给我。", screen);
            Assert.Contains("desc: 收到，按时交稿。", Run("click Sent"));
        }

        [Fact]
        public void AMailClosedEarlyLeavesTheNextMailUpForItsOwnTime()
        {
            Start();
            Run(ReadToTheCallsEnd.Take(13).ToArray());
            // Three seconds after the next mail is opened, it is still on screen.
            Assert.Contains("desc: 收到，按时交稿。", Run("click UIFungusMail", "click New mail", "wait 3"));
        }

        [Fact]
        public void PhoneCallGoesFromIncomingThroughTheDialogueToHangUpAndIsKeptInTheRecords()
        {
            Start();
            // Sixteen commands end by closing the second mail, which brings up the incoming call.
            Assert.Contains("[AnswerButton]", Run(ReadToTheCallsEnd.Take(16).ToArray()));
            Assert.Contains("ContentText: 演出结束后一起吃饭吧？", Run("click Answer", "click Go on"));
            Assert.Contains("ContentText: 好啊。", Run("click Go on"));
            // After the last line, the hang-up button appears.
            Assert.Contains("[HangupButton]", Run("click Go on"));
            Run("click Hang up", "wait 10", "click Return", "wait 1");

            var screen = Run("click Phone");
            Assert.Contains("[phoneBtn]", screen);
            // The phone button carries the red "new" mark for the unseen call record.
            Assert.Contains("red: new", screen);
            // The call's lines are listed in one entry, joined by " / ".
            Assert.Contains("Content: 李秋：演出结束后一起吃饭吧？ / altenia：好啊。", Run("click Calls"));
        }

        [Fact]
        public void FeedShowsPostsRepliesAndLikesAndTheyAreKept()
        {
            Start();
            Run(ReadToTheCallsEnd);
            var screen = Run("wait 10", "click Return", "wait 1", "click Phone", "click Feed");
            Assert.Contains("desc: 今晚的演出，谢谢大家！", screen);
            Assert.Contains("item: 小路回复李秋:太好听了！", screen);

            // Likes the post, replies with a preset text, then writes and sends the player's own
            // post.
            Run("click Like", "click Reply", "click 下次还来。", "click Post", "click Send", "click home");
            screen = Run("click home", "click Back", "click Return to app", "wait 1", "open", "click Phone", "click Feed");
            Assert.Contains("desc: 回国后的第一场演出。", screen);
            Assert.Contains("item(Clone): altenia回复李秋:下次还来。", screen);
            // Coming back to the feed also shows the contact's answer to the player's reply.
            Assert.Contains("item(Clone): 李秋回复altenia:一定！", screen);
            // The like survives leaving and reopening the game.
            Assert.Equal(1, WXFManager.getInstance().GetWXFbyDesc("今晚的演出，谢谢大家！").like);
            Assert.Empty(Engine.CaughtExceptions);
        }

        [Fact]
        public void FeedRowsStayInOrderAfterThePlayerPosts()
        {
            Start();
            Run(ReadToTheCallsEnd);
            // Before the player posts, the feed rows list the contact's post first.
            Assert.Equal(new[] { "name: 李秋", "name: 小路" }, Run("wait 10", "click Return", "wait 1", "click Phone", "click Feed").Where(l => l.StartsWith("name: ")));
            var screen = Run("click Post", "click Send");
            // The player's new post goes to the top, and the older rows keep their order.
            Assert.Equal(new[] { "name: altenia", "name: 李秋", "name: 小路" }, screen.Where(l => l.StartsWith("name: ")));
        }

        [Fact]
        public void NotebookTabsShowWhatTheStoryUnlockedAndItsDetailsOpen()
        {
            Start();
            Run(ReadToTheCallsEnd);
            var screen = Run("wait 10", "click Return", "wait 1", "click Notebook");
            // A notice about the new unlock opens first and must be dismissed with OK.
            Assert.Contains("Content: 收集到新的音乐海报", screen);

            screen = Run("click OK");
            Assert.Contains("Text: 晚风", screen);
            // Only slots that hold an unlocked record are enabled.
            Assert.Contains("[LeftBottomRead] (disabled)", screen);
            // Slots past the last record stay shut, so a tap there finds nothing to play.
            Assert.Contains("[RightTopRead] (disabled)", screen);
            Assert.Contains("MusicTextRead: 晚风", Run("click 晚风"));

            screen = Run("click Return", "click Postcards");
            Assert.Contains("[LeftTopRead]", screen);
            Assert.Contains("[LeftMidRead] (disabled)", screen);
            Assert.Contains("[LeftBottomRead] (disabled)", screen);
            // An unlocked postcard opens its detail page.
            Assert.Contains("[SaveRead]", Run("click LeftTopRead"));
            // The recipes tab does not show the music record.
            Assert.DoesNotContain("Text: 晚风", Run("click Return", "click Recipes"));
            Assert.Empty(Engine.CaughtExceptions);
        }

        [Fact]
        public void NotebookDiaryShowsItsPageAndItsNewMarkStaysClearedOnceSeen()
        {
            // A player whose saved data holds one diary page, not yet seen.
            var info = new PlayerInfo { playerChapter = new PlayerChapter { chapterId = 1, chapters = ChaptersList.listChapters } };
            // The page flag and its unseen mark are both set, so the notebook should show the new
            // mark.
            info.noteVariables["notebook_glasshouse"] = 1;
            info.noteVariables["notebook_glasshouse_mark"] = 1;
            Directory.CreateDirectory(Path.GetDirectoryName(ArchiveFile("playerInfo.json")));
            File.WriteAllText(ArchiveFile("playerInfo.json"), FullSerializerAPI.Serialize(typeof(PlayerInfo), info, false, true));
            Start();
            // Checks whether the mark image on the diary button is active.
            System.Func<bool> diaryMark = () => Object.FindObjectOfType<UINotebook>().transform.Find("RightBtnList/GlassHouseRead/Image").gameObject.activeSelf;

            Run("click Notebook");
            Assert.True(diaryMark());
            Assert.Contains("LeftImage: picture diary01", Run("click Diary"));

            Run("click Return", "click Notebook");
            // Viewing the diary once clears the mark, and it stays cleared when the notebook is
            // opened again.
            Assert.False(diaryMark());
        }

        [Fact]
        public void SlotsSaveTheStoryPointWithAScreenshotAndLoadingResumesThereButLockedOnesStayUnpaid()
        {
            Start();
            // Saves in the slot chosen next, and SavePointIndex_1 below shows that this is slot 1.
            Run("click Start", "wait 3", "tap", "click Save", "wait 1");
            var screen = Run("click MidTopReader");
            Assert.Contains("SaveNameReader: 重逢", screen);
            Assert.True(File.Exists(ArchiveFile("FungusSaves/SavePointIndex_1/JXBHEADER_1.png")));

            // Returning to the main page saves on its own into slot 0, also with a screenshot.
            Run("click Back", "tap", "click Return", "wait 2");
            Assert.True(File.Exists(ArchiveFile("FungusSaves/SavePointIndex_0/JXBHEADER_0.png")));
            // Loading slot 1 resumes at the second dialog line.
            Assert.Contains("gui: 今晚乐队有演出，你会来吗？", Run("click Load", "click MidTopReader", "wait 3"));

            // A slot on the next page is locked: clicking it sends a charge request, and the save
            // points stay locked.
            screen = Run("click Load", "click Next page", "click LeftTopReader");
            Assert.Contains(Session.App.Server.Requests, request => request.Key == "game/dedult");
            Assert.False(PlayerInfoController.Instance.GetPlayerInfo().hasUnlockedSavePoints);
        }

        [Fact]
        public void LoadingASlotPutsBackTheReviewWechatAndCallsItsSaveWrote()
        {
            Start();
            // Three lines read and saved in slot 2; then on through Wechat and the call, back to the main page.
            Run("click Start", "wait 3", "tap", "tap", "click Save", "wait 1", "click RightTopReader", "click Back");
            Assert.True(File.Exists(ArchiveFile("FungusSaves/SavePointIndex_2/JXBHEADER_2_SceneData.json")));
            // Skips the first four commands, which this test already ran before saving, and goes
            // on through Wechat and the call.
            Run(ReadToTheCallsEnd.Skip(4).Concat(new[] { "wait 10", "tap", "click Return", "wait 1" }).ToArray());

            // Loading slot 2 brings the story back to its third line.
            Assert.Contains("gui: 让我想想……", Run("click Load", "click RightTopReader", "wait 3"));
            var review = Run("click Review").Where(l => l.StartsWith("say: ")).ToList();
            // The review holds only the three lines read before the save, not the later ones.
            Assert.Equal(new[] { "say: 好久不见，欢迎回国。", "say: 今晚乐队有演出，你会来吗？", "say: 让我想想……" }, review);
            var phone = Run("click Return", "click Menu", "click Phone");
            // The Wechat and call entries made after the save are gone once the slot is loaded.
            Assert.DoesNotContain("[wxBtn]", phone);
            Assert.DoesNotContain("[phoneBtn]", phone);
            Assert.Empty(Engine.CaughtExceptions);
        }

        [Fact]
        public void StoryReviewListsTheLinesRead()
        {
            Start();
            // After one tap the review lists the chapter title, both lines read and the speaker in
            // brackets.
            var screen = Run("click Start", "wait 3", "tap", "click Review");
            Assert.Contains("textChapterTitle: 重逢", screen);
            Assert.Contains("say: 好久不见，欢迎回国。", screen);
            Assert.Contains("character: 【李秋】", screen);
            Assert.Contains("say: 今晚乐队有演出，你会来吗？", screen);
        }

        [Fact]
        public void SettingsChangeTheVolumesAndKeepThem()
        {
            Start();
            Run("click Settings", "slide music 0.4", "slide sound 0.7", "click Close");
            // The new volume is held by the player data at once, not only on the slider.
            Assert.Equal(0.4f, PlayerInfoController.Instance.GetMusicVolume());

            var screen = Run("click Back", "click Return to app", "wait 1", "open", "click Settings");
            // Both volumes come back after leaving and reopening the game.
            Assert.Contains("slider Slider: 0.4", screen);
            Assert.Contains("slider Slider: 0.7", screen);
        }

        [Fact]
        public void VoicePackAsksTheNativeAppAndStaysOffUnpaidAndTheShopsActAsTheirCodeSays()
        {
            Start();
            // Buys in both shops and closes each window; the test pins the balances that the shop
            // code yields.
            var screen = Run("click +Diamonds", "click +20 diamonds", "click UIReDiamondWindow", "click +Coins", "click +30 coins", "click UIReCoinWindow");
            Assert.Contains("value: 30", screen);
            Assert.Contains("value: 17", screen);

            // The voice pack asks the native app to charge 80 diamonds and stays unpaid.
            screen = Run("click Start", "wait 3", "click Voice pack");
            Assert.Contains("Text: Voice pack", screen);
            Assert.Contains(Session.App.Server.Requests, request => request.Key == "game/dedult" && (int)JObject.Parse(request.Value)["diaPrice"] == 80);
            Assert.False(PlayerInfoController.Instance.GetPlayerInfo().dubPayed);
        }

        [Fact]
        public void SavedFilesAreUploadedWithTheManifestAndAStaleOneIsDownloadedAtTheNextStart()
        {
            Start();
            // Changing a setting saves and uploads both the player file and the manifest within a
            // second.
            Run("click Settings", "slide music 0.4", "click Close", "wait 1");
            Assert.True(Session.App.Server.Files.ContainsKey(Path.GetFullPath(ArchiveFile("playerInfo.json"))));
            Assert.True(Session.App.Server.Files.ContainsKey(Path.GetFullPath(ArchiveFile("textInfo.json"))));

            Run("click Back", "click Return to app", "wait 1");
            // The emptied local file no longer matches its hash in the manifest, so reopening the
            // game downloads it again and the saved volume returns.
            File.WriteAllText(ArchiveFile("playerInfo.json"), "");
            Assert.Contains("slider Slider: 0.4", Run("open", "click Settings"));
        }

        [Fact]
        public void BackToTheNativeAppSavesUnloadsTheGameAndShowsThePlatform()
        {
            Start();
            Run("click Start", "wait 3", "tap", "click Return", "wait 2");
            // Returning to the main page writes the flowchart save file.
            Assert.True(File.Exists(ArchiveFile("FungusSaves/aldelix_save_data.json")));

            var screen = Run("click Back", "click Return to app", "wait 1");
            // Exactly one request reached the host, and it shows the platform again with the value
            // false.
            Assert.Equal(new[] { false }, Session.App.PlatformShows);
            // Leaving the game destroys its UI root.
            Assert.Null(GameObject.Find("UICanvas"));
            Assert.DoesNotContain("Text: Start", screen);
        }
    }
}
