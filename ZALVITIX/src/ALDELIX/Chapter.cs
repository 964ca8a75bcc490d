using System.Collections.Generic;
using System;

namespace ALDELIX
{
    /// <summary>
    /// 章节数据
    /// </summary>
    [Serializable]
    public class Chapter
    {
        /// <summary>
        /// 章节Id
        /// </summary>
        public int chapterId;
        /// <summary>
        /// 章节标记的名称Id
        /// </summary>
        public string id;
        /// <summary>
        /// 章节标题
        /// </summary>
        public string title;
        /// <summary>
        /// 章节截图路径
        /// </summary>
        public string screenshotPath;
        /// <summary>
        /// 章节描述
        /// </summary>
        public string introduction;
        /// <summary>
        /// 章节对应的场景名称
        /// </summary>
        public string sceneName;
        /// <summary>
        /// 章节是否解锁
        /// </summary>
        public bool isUnlocked;
        /// <summary>
        /// 是否可以开始
        /// </summary>
        public bool isFree;
        /// <summary>
        /// 是否已经购买
        /// </summary>
        public bool hasPayed;
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool isShow;

        /// <summary>
        /// 解锁的钥匙数
        /// </summary>
        public int keyPrice;
        /// <summary>
        /// 解锁的钻石数
        /// </summary>
        public int diaPrice;

    }
    /// <summary>
    /// 玩家对应的解锁章节
    /// </summary>
    [Serializable]
    public class PlayerChapter
    {
        /// <summary>
        /// 章节Id
        /// </summary>
        public int chapterId;
        /// <summary>
        /// 章节内容
        /// </summary>
        public List<Chapter> chapters;
    }
}
