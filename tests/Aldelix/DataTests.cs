/*
 * Round-trip tests for the game's saved data. In each test a manager is reached through its static
 * instance and changed, and its state is written either by an explicit record call or by the add
 * method itself. Restart then destroys the managers, and a fresh instance must rebuild the same
 * state from the archive file. The last two tests also check the upload manifest. textInfo.json
 * maps each file name to an MD5 hash, and the host's fake server keeps every uploaded file under
 * its full path, so both the upload and the later download can be seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using ALDELIX;
using UnityEngine;
using Xunit;

namespace Tests.Aldelix
{
    /// <summary>
    /// The game's saved data: each manager writes its file in the player's archive folder and
    /// reads it back when the game starts again.
    /// </summary>
    public class DataTests : AldelixTest
    {
        /// <summary>
        /// Plain string concatenation with no separator added, so the archive path constant is used
        /// exactly as it stands.
        /// </summary>
        private static string ArchiveFile(string name)
        {
            return CommonData.LocalArchiveDataPath + name;
        }

        [Fact]
        public void PlayerInfoIsSavedEncryptedAndReadBack()
        {
            PlayerInfoController controller = PlayerInfoController.Instance;
            controller.GetPlayerInfo().playerChapter.chapterId = 5;
            controller.GetPlayerInfo().dubPayed = true;
            controller.AddMenuPay("ALDELIX_Chapter3_Flowchart_12");
            controller.SaveNoteVariable(CommonData.GIRLFRIEND_COLLECT_PLAYERPREFS_KEY, 3);
            controller.AddCoin(20);
            controller.RecordPlayerInfo();

            // The field name must not show up in the saved text, which it would if the player data
            // were written as readable JSON.
            Assert.DoesNotContain("dubPayed", File.ReadAllText(ArchiveFile("playerInfo.json")));
            // Destroys the object holding the managers and runs one frame, so the next Instance
            // call builds a new controller from the saved file rather than reusing the one in
            // memory.
            Restart();

            controller = PlayerInfoController.Instance;
            PlayerInfo info = controller.GetPlayerInfo();
            Assert.Equal(5, info.playerChapter.chapterId);
            // The chapter catalogue comes back together with the player data: 19 chapters, and
            // chapter 7 has its title.
            Assert.Equal(19, controller.GetChapters().Count);
            Assert.Equal("口琴", controller.GetChapterById(7).title);
            Assert.True(info.dubPayed);
            Assert.Equal(1, controller.GetMenuPay("ALDELIX_Chapter3_Flowchart_12"));
            // The note variable is read back as an object, and Convert.ToInt32 accepts whatever
            // numeric type loading produced.
            Assert.Equal(3, Convert.ToInt32(controller.LoadNoteVariable(CommonData.GIRLFRIEND_COLLECT_PLAYERPREFS_KEY)));
            Assert.Equal(20, controller.GetCoin());
        }

        [Fact]
        public void WechatHistoryIsRecordedOnceAndReadBack()
        {
            WechatManager wechat = WechatManager.Instance;
            wechat.NowName = "李秋";
            wechat.NowBlockName = "ALDELIX_Chapter1_Call";
            wechat.PushMessage(new WechatMsg { ID = wechat.NowBlockName, contact = "李秋", textContent = "在吗", type = WechatMsg.Type.TEXT });
            wechat.PushMessage(new WechatMsg { ID = wechat.NowBlockName, contact = "李秋", resource = "VO4", type = WechatMsg.Type.VOICE });
            wechat.FungusRecordData();
            // Replaying the block records nothing more.
            wechat.FungusRecordData();
            Restart();

            Dictionary<string, List<WechatMsg>> history = WechatManager.Instance.GetContactMsgMap();
            // Both messages were filed under the one contact, so the history has exactly one key.
            Assert.Single(history);
            Assert.Equal(2, history["李秋"].Count);
            Assert.Equal("在吗", history["李秋"][0].textContent);
            Assert.Equal(WechatMsg.Type.VOICE, history["李秋"][1].type);
        }

        [Fact]
        public void MailsAreStoredNewestFirstWithoutDuplicatesAndReadBack()
        {
            MailManager mail = MailManager.getInstance();
            mail.AddReceiveMail(new Mail { commondId = "Intro_3", sendName = "韩主编", receiveName = "altenia", desc = "稿子" });
            mail.AddReceiveMail(new Mail { commondId = "Intro_7", sendName = "李秋", receiveName = "altenia", desc = "见面" });
            // A repeat of the first mail. The expected order below, Intro_7 then Intro_3, shows it
            // was dropped: had it been inserted at the front, Intro_3 would come first.
            mail.AddReceiveMail(new Mail { commondId = "Intro_3", sendName = "韩主编", receiveName = "altenia", desc = "稿子" });
            mail.AddSendMail(new Mail { commondId = "Reply_2", sendName = "altenia", receiveName = "韩主编", desc = "收到" });
            // No explicit save call is made, so these add methods must write the mail file
            // themselves for the reload to see them.
            Restart();

            MailJson stored = MailManager.getInstance().GetMailJson();
            Assert.Equal(new[] { "Intro_7", "Intro_3" }, stored.receiveMail.ConvertAll(m => m.commondId).ToArray());
            Assert.Equal("收到", Assert.Single(stored.sendMail).desc);
        }

        [Fact]
        public void FeedKeepsPostsLikesAndReplies()
        {
            WXFManager feed = WXFManager.getInstance();
            feed.AddWXFData(false, "李秋", "今天的演出", "wxf_1", "3");
            feed.AddWXFData(true, "altenia", "我也去了", "wxf_2", "4");
            feed.AddReplyData(false, null, "小路", "李秋", "好听", "今天的演出", "reply_1");
            // The new posts and the reply raise the red "new" mark.
            Assert.True(feed.ShowRed());

            WXF playerPost = Assert.Single(feed.GetPlayerWXF());
            // Only the post added with true is returned as the player's own post. Sending it
            // places it ahead of the other post in the feed order asserted after the reload.
            feed.SendPlayerWXF(playerPost);
            // Looked up by its text, the same text the reply above names as its target.
            feed.GetWXFbyDesc("今天的演出").like = 1;
            feed.RecordData();
            Restart();

            feed = WXFManager.getInstance();
            // The red mark is not restored by the reload.
            Assert.False(feed.ShowRed());
            Assert.Equal(new[] { "我也去了", "今天的演出" }, feed.GetWXF().ConvertAll(w => w.desc).ToArray());
            WXF post = feed.GetWXFbyDesc("今天的演出");
            Assert.Equal(1, post.like);
            // The reply is kept inside the post it answers.
            Assert.Equal("好听", Assert.Single(post.wxtf).desc);
        }

        /// <summary>
        /// BitConverter.ToString gives upper-case hex pairs joined by hyphens. The manifest must
        /// store its hashes in this same form, since the two are compared for equality.
        /// </summary>
        private static string Md5(string path)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(path)));
            }
        }

        [Fact]
        public void ManifestListsSavedFilesAndStaleOnesAreDownloadedAgain()
        {
            PlayerInfoController.Instance.RecordPlayerInfo();
            // Recording starts the manifest and upload work, which runs over frames until
            // IsLoadData turns false.
            Engine.RunUntil(() => !TextInfoManager.getInstance().IsLoadData);

            string playerInfo = ArchiveFile("playerInfo.json");
            var manifest = (Dictionary<string, TextInfo>)FullSerializerAPI.Deserialize(typeof(Dictionary<string, TextInfo>), File.ReadAllText(ArchiveFile("textInfo.json")));
            Assert.Equal(Md5(playerInfo), manifest["playerInfo.json"].md5);
            // The server keeps the bytes exactly as uploaded. They are compared later against the
            // file restored by the download.
            byte[] uploaded = Host.Server.Files[Path.GetFullPath(playerInfo)];
            Assert.True(Host.Server.Files.ContainsKey(Path.GetFullPath(ArchiveFile("textInfo.json"))));

            // The local file no longer matches the MD5 in the manifest.
            File.WriteAllText(playerInfo, "changed on this device");
            Restart();
            TextInfoManager textInfo = TextInfoManager.getInstance();
            // A fresh manager begins loading at once on startup.
            Assert.True(textInfo.IsLoadData);
            // RunUntil returns whether the condition was met, so this also fails if loading never
            // finishes.
            Assert.True(Engine.RunUntil(() => !textInfo.IsLoadData));

            // Because of the mismatch, the stale local file was replaced by the server's copy.
            Assert.Equal(uploaded, File.ReadAllBytes(playerInfo));
        }

        [Fact]
        public void UnchangedFileIsNotUploadedAgain()
        {
            PlayerInfoController.Instance.RecordPlayerInfo();
            Engine.RunUntil(() => !TextInfoManager.getInstance().IsLoadData);
            string uploadedPath = Path.GetFullPath(ArchiveFile("playerInfo.json"));
            // Clearing the server's entry makes any new upload of this file detectable.
            Host.Server.Files.Remove(uploadedPath);

            // The content is the same as before, so its hash matches the manifest and nothing is
            // sent.
            PlayerInfoController.Instance.RecordPlayerInfo();
            Assert.False(Host.Server.Files.ContainsKey(uploadedPath));

            // Changing a value changes the file's hash, which triggers an upload.
            PlayerInfoController.Instance.GetPlayerInfo().soundVolume = 0.5f;
            PlayerInfoController.Instance.RecordPlayerInfo();
            Assert.True(Host.Server.Files.ContainsKey(uploadedPath));
        }
    }
}
