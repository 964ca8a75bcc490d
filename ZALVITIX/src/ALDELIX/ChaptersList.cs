/*
 * Holds the fixed catalogue of the book's 19 chapters as one static list that any code can read.
 * Each entry carries a numeric chapterId and a two-digit string id, a title and teaser, and flags
 * and prices that control access. Only chapter 1 starts unlocked and shown. Free chapters (1 to 6,
 * 12, 14, 16, 18) have both prices at 0, and the other nine are priced.
 */
using System.Collections.Generic;
namespace ALDELIX
{
    /// <summary>
    /// Static catalogue class with no instance members; code reads the list through the class name.
    /// </summary>
    public class ChaptersList
    {
        /// <summary>
        /// Entries are in chapterId order, so index i holds chapterId i + 1, and id is chapterId
        /// zero-padded to two digits (chapterId 7 gives "07"). The priced entries use two price
        /// levels: chapters 7 and 8 cost keyPrice 50 or diaPrice 10, and chapters 9 to 11, 13, 15,
        /// 17 and 19 cost 100 or 20, so keyPrice is five times diaPrice in every priced entry.
        /// hasPayed is false throughout, and screenshotPath and sceneName are empty strings.
        /// readonly fixes only the reference, so Add, Remove or element changes through it still
        /// affect every reader for the life of the app.
        /// </summary>
        public static readonly List<Chapter> listChapters = new List<Chapter>
        {
            new Chapter { chapterId = 1, id = "01", title = "重逢",introduction = "接到的归国女作家，竟然是......", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = true,isFree=true,hasPayed=false,isShow=true,keyPrice=0,diaPrice=0},
            new Chapter { chapterId = 2, id = "02", title = "相遇",introduction = "人和人的相遇，就像平静表面下涌动的暗流。", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=true,hasPayed=false,isShow=false,keyPrice=0,diaPrice=0},
            new Chapter { chapterId = 3, id = "03", title = "助演", introduction = "久违了，年少时期的音乐梦想", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=true,hasPayed=false,isShow=false,keyPrice=0,diaPrice=0},
            new Chapter { chapterId = 4, id = "04", title = "小路",introduction = "我和她有宿命的羁绊", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=true,hasPayed=false,isShow=false,keyPrice=0,diaPrice=0},
            new Chapter { chapterId = 5, id = "05", title = "初心",introduction = "话说回来我进杂志社的初衷......", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=true,hasPayed=false,isShow=false,keyPrice=0,diaPrice=0},
            new Chapter { chapterId = 6, id = "06", title = "震动",introduction = "通往未来的路有分歧吧？", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=true,hasPayed=false,isShow=false,keyPrice=0,diaPrice=0},
            new Chapter { chapterId = 7, id = "07", title = "口琴",introduction = "因为你也很温柔啊。", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=false,hasPayed=false,isShow=false,keyPrice=50,diaPrice=10},
            new Chapter { chapterId = 8, id = "08", title = "寻找",introduction = "始终没有长大的、最真实的她。", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=false,hasPayed=false,isShow=false,keyPrice=50,diaPrice=10},
            new Chapter { chapterId = 9, id = "09", title = "许愿",introduction = "我有喜欢的人了，我非常喜欢她。", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=false,hasPayed=false,isShow=false,keyPrice=100,diaPrice=20},
            new Chapter { chapterId = 10, id = "10", title = "再遇", introduction = "人生何处不相逢", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=false,hasPayed=false,isShow=false,keyPrice=100,diaPrice=20},
            new Chapter { chapterId = 11, id = "11", title = "青葱",introduction = "那些年的暗恋和音乐", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=false,hasPayed=false,isShow=false,keyPrice=100,diaPrice=20},
            new Chapter { chapterId = 12, id = "12", title = "演出",introduction = "这是只为你准备的专场演出", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=true,hasPayed=false,isShow=false,keyPrice=0,diaPrice=0},
            new Chapter { chapterId = 13, id = "13", title = "家长",introduction = "不管怎么样，我得赢得他的好感！", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=false,hasPayed=false,isShow=false,keyPrice=100,diaPrice=20},
            new Chapter { chapterId = 14, id = "14", title = "风波",introduction = "很多危险，藏我们在看不见的水面下吧？", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=true,hasPayed=false,isShow=false,keyPrice=0,diaPrice=0},
            new Chapter { chapterId = 15, id = "15", title = "骇浪",introduction = "被污名的乐队没有前途。", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=false,hasPayed=false,isShow=false,keyPrice=100,diaPrice=20},
            new Chapter { chapterId = 16, id = "16", title = "现身",introduction = "发邮件给你的人，就是我。", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=true,hasPayed=false,isShow=false,keyPrice=0,diaPrice=0},
            new Chapter { chapterId = 17, id = "17", title = "幕后",introduction = "一环扣一环，证据指向的人是——", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=false,hasPayed=false,isShow=false,keyPrice=100,diaPrice=20},
            new Chapter { chapterId = 18, id = "18", title = "真相",introduction = "未来的路该通向何方？", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=true,hasPayed=false,isShow=false,keyPrice=0,diaPrice=0},
            new Chapter { chapterId = 19, id = "19", title = "结局",introduction = "命运如果能多做选择，结局是否就会不同......", screenshotPath = string.Empty, sceneName = string.Empty, isUnlocked = false,isFree=false,hasPayed=false,isShow=false,keyPrice=100,diaPrice=20}
        };
    }
}
