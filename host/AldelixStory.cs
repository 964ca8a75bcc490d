using System;
using ALDELIX;
using Fungus;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The chapter scenes' flowchart: a small sample story built as a story author builds it in
    /// the Fungus editor, with the project's own commands (Wechat messages and an option, mails, a
    /// phone call, a notebook unlock), say lines that are save points, and the chapter's end.
    /// </summary>
    public static class SampleStory
    {
        public static void Build(GameObject go)
        {
            go.AddComponent<Flowchart>();
            var start = Block(go, "Start");
            var wechat = Block(go, "Wechat");
            var reply = Block(go, "WechatReply");

            Add<ShowBuyCVCommand>(start);
            Say(start, "李秋", "好久不见，欢迎回国。");
            Say(start, "李秋", "今晚乐队有演出，你会来吗？");
            Say(start, "altenia", "让我想想……");
            Add<Menu>(start, "text", "当然会去", "targetBlock", wechat);
            Add<Menu>(start, "text", "下次吧", "targetBlock", wechat);

            Add<WechatIncoming>(wechat, "sendName", "李秋");
            Add<WechatMessage>(wechat, "sender", "李秋", "receiver", "altenia", "textMessage", "你到了吗？");
            Add<WechatMessage>(wechat, "sender", "李秋", "receiver", "altenia", "textMessage", "演出八点开始。");
            Add<WechatOption>(wechat, "text", "马上到", "targetBlock", reply);

            Add<WechatMessage>(reply, "sender", "altenia", "receiver", "李秋", "textMessage", "马上到");
            Add<WechatQuit>(reply, "targetBlock", wechat);
            Add<MailReceiveCallMethod>(reply, "sendName", "韩主编", "desc", "稿子下周一前交给我。");
            Add<MailSendCallMethod>(reply, "receiveName", "韩主编", "desc", "收到，按时交稿。");
            Add<PhoneCallIncomingCommand>(reply, "characterName", "李秋");
            Add<PhoneCallDialogCommand>(reply, "characterName", "李秋", "content", "演出结束后一起吃饭吧？");
            Add<PhoneCallDialogCommand>(reply, "characterName", "altenia", "content", "好啊。");
            Add<PhoneCallHungupCommand>(reply);
            Add<MessageSendCallMethod>(reply, "name", CommonData.MUSIC_COLLECT_PLAYERPREFS_KEY, "content", "收集到音乐海报《晚风》", "sprite", Art("01"));
            Add<MessageSendCallMethod>(reply, "name", CommonData.DATE_COLLECT_PLAYERPREFS_KEY, "content", "收集到明信片《海边》", "sprite", Art("postcard01"));
            Add<WXFPostCommand>(reply, "characterName", "小路", "desc", "排练结束，等你们来！");
            const string post = "今晚的演出，谢谢大家！";
            Add<WXFPostCommand>(reply, "characterName", "李秋", "desc", post, "spriteId", "stage");
            Add<WXFReplyCommand>(reply, "characterName", "小路", "toName", "李秋", "desc", "太好听了！", "toDesc", post);
            Add<WXFReplyCommand>(reply, "isPlayer", true, "characterName", "altenia", "toName", "李秋", "desc", "下次还来。", "toDesc", post);
            Add<WXFReplyCommand>(reply, "characterName", "李秋", "toName", "altenia", "desc", "一定！", "toDesc", post, "replayDesc", "下次还来。");
            Add<WXFPostCommand>(reply, "isPlayer", true, "characterName", "altenia", "desc", "回国后的第一场演出。");
            Say(reply, "altenia", "今晚的演出真好听。");
            Say(reply, "", "（第一章 完）");
            Add<ChapterEnd>(reply);
        }

        /// <summary>A sprite the story refers to (its art is missing: a blank placeholder).</summary>
        private static Sprite Art(string name)
        {
            return (Sprite)Engine.Placeholder(typeof(Sprite), name);
        }

        private static Block Block(GameObject go, string name)
        {
            var block = go.AddComponent<Block>();
            block.BlockName = name;
            return block;
        }

        private static void Say(Block block, string character, string text)
        {
            Add<Say>(block, "characterName", character, "storyText", text);
        }

        /// <summary>Adds the command to the block, its serialized fields set by name and value.</summary>
        private static T Add<T>(Block block, params object[] fields) where T : Command
        {
            var command = block.gameObject.AddComponent<T>();
            for (int i = 0; i < fields.Length; i += 2)
                Fields.Set(command, (string)fields[i], fields[i + 1]);
            block.CommandList.Add(command);
            return command;
        }
    }
}
