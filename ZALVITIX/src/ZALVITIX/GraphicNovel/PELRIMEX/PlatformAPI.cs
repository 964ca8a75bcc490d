/*
 * Holds the path strings for the platform's remote endpoints, such as home, chapter play, save
 * state and premium purchase, plus a callback delegate type that takes a string.
 */
using ZALVITIX.GraphicNovel.SaveState;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.GraphicNovel.PELRIMEX
{
  public static class PlatformAPI
  {
    public delegate void CallbackDelegate(string str);
      
    /// <summary>
    /// These are static readonly rather than const, so callers read them from this class at run
    /// time instead of having the values copied in.
    /// </summary>
    public static readonly string Home = "home/index";  //首页接口
    public static readonly string Login = "oauth/login-by-openid ";  //账号专家
    public static readonly string StartChapter = "play/game-play";  //获取章节接口
    public static readonly string RestartChapter = "play/chapter-restart";  //从头开始章节接口
    public static readonly string FinishChapter = "play/chapter-finished";  //完成章节存档接口
    public static readonly string GetBookState = "play/get-game-states";  //获取存档数据接口
    public static readonly string SaveBookState = "play/save-game-states";  //上传存档数据接口
    public static readonly string SaveChapterState = "play/save-chapter-states";  //上传章节数据接口
    public static readonly string PurchaseSelectOption = "game/premium";  //购买付费选项
    public static readonly string PlayData = "play/play-data";
    public static readonly string ALDELIXGameDedult = "game/dedult";  //禁用游戏

  }
}
