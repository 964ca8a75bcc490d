/*
 * Holds constant tables for the UI layer: a screen-center point taken from the UI root's size, tag
 * strings, prefab resource paths and a few colors. PrefabPath builds each path by joining the
 * "UI/" root, a folder segment and a prefab name, and it reuses the Tags strings for the canvas,
 * blocker and main page entries. Many entries come in pairs: a mixed-case name and an AB variant
 * whose name has been put through ToLower. Static initializers within a class run in textual
 * order, so each private folder segment must stay above the public paths that read it.
 */
using UnityEngine;

namespace ALDELIX
{
    public static class UIVariable
    {
        /// <summary>
        /// Computed once, when UIVariable is first touched, as half of the root RectTransform's
        /// sizeDelta, so a 1080x1920 root gives (540, 960). UIController.UIRoot must already be a
        /// RectTransform by then, or the cast yields null and type initialization throws. Later
        /// resizes of the root do not update this value.
        /// </summary>
        public static readonly Vector2 ScreenCenterPos = new Vector2(
           (UIController.UIRoot as RectTransform).sizeDelta.x / 2,
           (UIController.UIRoot as RectTransform).sizeDelta.y / 2
           );
    }

    /// <summary>
    /// The strings here are reused as name segments by PrefabPath below, so renaming one also
    /// changes the matching prefab path.
    /// </summary>
    public static class Tags
    {
        /// <summary>
        /// "MainCamera" is the tag Unity uses for Camera.main.
        /// </summary>
        public static readonly string MainCamera = "MainCamera";

        public static readonly string UICanvas = "UICanvas";
        /// <summary>
        /// ToLower on an already-lowercase literal returns the same text, so this equals
        /// "uicanvas".
        /// </summary>
        public static readonly string UICanvasAB = "uicanvas".ToLower();


        public static readonly string UIContent = "UIContent";
        public static readonly string UIBlocker = "UIBlocker";

        /// <summary>
        /// 首页
        /// </summary>        
        public static readonly string UIMainPage = "UIMainPage";
        /// <summary>
        /// Lowercase partner of UIMainPage, used to build PrefabPath.UI_MainPageAB.
        /// </summary>
        public static readonly string UIMainPageAB = "uimainpage".ToLower();

    }

    // UI预制体路径
    public static class PrefabPath
    {
        /// <summary>
        /// Every segment ends in "/", so paths are plain concatenations with no separator added.
        /// These must stay declared before the public fields that use them.
        /// </summary>
        private static readonly string UI_ROOT = "UI/";
        private static readonly string UI_Common = "Common/";
        private static readonly string UI_Sample = "Sample/";
        private static readonly string UI_Main = "Main/";
        private static readonly string UI_Window = "Windows/";
        private static readonly string UI_Popup = "Popups/";
        private static readonly string UI_Notebook = "Notebook/";
        private static readonly string UI_PhoneCall = "PhoneCall/";
        private static readonly string UI_SaveFile = "SaveFile/";

        /// <summary>
        /// Evaluates to "UI/Common/UICanvas". The Tags fields come from another class, which is
        /// initialized before its value is read here.
        /// </summary>
        public static readonly string UI_CANVAS = UI_ROOT + UI_Common + Tags.UICanvas;
        /// <summary>
        /// Same folder as UI_CANVAS but ends in the lowercase tag: "UI/Common/uicanvas".
        /// </summary>
        public static readonly string UI_CANVASAB = UI_ROOT + UI_Common + Tags.UICanvasAB;
        public static readonly string UI_Blocker = UI_ROOT + UI_Common + Tags.UIBlocker;


        /// <summary>
        /// Main
        /// </summary>
        public static readonly string UI_MainPage = UI_ROOT + UI_Main + Tags.UIMainPage;
        /// <summary>
        /// "UI/Main/uimainpage", the lowercase twin of UI_MainPage.
        /// </summary>
        public static readonly string UI_MainPageAB = UI_ROOT + UI_Main + Tags.UIMainPageAB;

        /// <summary>
        /// 魔女Sample
        /// </summary>
        public static readonly string UI_Sample_Page = UI_ROOT + UI_Sample + "UISamplePage";
        /// <summary>
        /// The Sample page, window and popup share the "UI/Sample/" folder. None of the three has
        /// an AB variant.
        /// </summary>
        public static readonly string UI_Sample_Window = UI_ROOT + UI_Sample + "UISampleWindow";
        public static readonly string UI_Sample_Popup = UI_ROOT + UI_Sample + "UISamplePopup";

        /// <summary>
        /// 首页
        /// </summary>        
        [System.Obsolete("旧首页，勿用")]
        public static readonly string UI_Main_Page = UI_ROOT + UI_Main + "UIMainPage";

        /// <summary>
        /// 全局设置页
        /// </summary>
        public static readonly string UI_Setting_Window = UI_ROOT + UI_Window + "UISettingWindow";
        /// <summary>
        /// Paths ending in AB differ from their partner only in the case of the final name, not in
        /// the folder.
        /// </summary>
        public static readonly string UI_Setting_WindowAB = UI_ROOT + UI_Window + "uisettingwindow".ToLower();

        /// <summary>
        /// 金币充值
        /// </summary>
        public static readonly string UI_ReCoin_Window = UI_ROOT + UI_Window + "UIReCoinWindow";

        /// <summary>
        /// 砖石充值
        /// </summary>
        public static readonly string UI_ReDiamond_Window = UI_ROOT + UI_Window + "UIReDiamondWindow";

        /// <summary>
        /// 修改书评撒花
        /// </summary>
        public static readonly string UI_Cat_Window = UI_ROOT + UI_Window + "UICatWindow";

        /// <summary>
        /// 微信好友
        /// </summary>
        public static readonly string UI_WXFriend_Window = UI_ROOT + UI_Window + "UIWXFriendWindow";
        public static readonly string UI_WXFriend_WindowAB = UI_ROOT + UI_Window + "uiwxfriendwindow".ToLower();

        /// <summary>
        /// 手机
        /// </summary>
        public static readonly string UI_Phone_Window = UI_ROOT + UI_Window + "UIPhoneWindow";
        public static readonly string UI_Phone_WindowAB = UI_ROOT + UI_Window + "uiphonewindow".ToLower();

        /// <summary>
        /// 邮件
        /// </summary>
        public static readonly string UI_Mail_Window = UI_ROOT + UI_Window + "UIMailWindow";
        public static readonly string UI_Mail_WindowAB = UI_ROOT + UI_Window + "uimailwindow".ToLower();

        /// <summary>
        /// 电话页
        /// </summary>
        public static readonly string UI_PhoneCallWindow = UI_ROOT + UI_PhoneCall + "UIPhoneCallWindow";
        /// <summary>
        /// Phone-call prefabs sit in "UI/PhoneCall/", not in the shared "UI/Windows/" folder.
        /// </summary>
        public static readonly string UI_PhoneCallWindowAB = UI_ROOT + UI_PhoneCall + "uiphonecallwindow".ToLower();

        /// <summary>
        /// 通话记录列表页
        /// </summary>
        public static readonly string UI_PhoneCallRecordsWindow = UI_ROOT + UI_PhoneCall + "UIPhoneRecordsWindow";
        /// <summary>
        /// The prefab name here is UIPhoneRecordsWindow, without "Call", even though the field name
        /// includes it.
        /// </summary>
        public static readonly string UI_PhoneCallRecordsWindowAB = UI_ROOT + UI_PhoneCall + "uiphonerecordswindow".ToLower();

        /// <summary>
        /// 通话记录列表页 cell
        /// </summary>
        public static readonly string UI_PhoneCallRecordCell = UI_ROOT + UI_PhoneCall + "UIPhoneCallRecordCell";
        /// <summary>
        /// Cell prefab for the records list, in the same PhoneCall folder as that window.
        /// </summary>
        public static readonly string UI_PhoneCallRecordCellAB = UI_ROOT + UI_PhoneCall + "uiphonecallrecordcell".ToLower();

        /// <summary>
        /// 提示框
        /// </summary>
        public static readonly string UI_Tip_Popup = UI_ROOT + UI_Popup + "UITipPopup";

        /// <summary>
        /// 阅读页
        /// </summary>
        public static readonly string UI_Reader_Page = UI_ROOT + UI_Main + "UIReaderPage";

        /// <summary>
        /// The reader page lives under "UI/Main/", next to the main page: "UI/Main/uireaderpage".
        /// </summary>
        public static readonly string UI_Reader_PageAB = UI_ROOT + UI_Main + "uireaderpage".ToLower();


        /// <summary>
        /// The prefab name is UIChooseChapter, without a Page suffix: "UI/Main/UIChooseChapter".
        /// </summary>
        public static readonly string UI_ChooseChapter_Page = UI_ROOT + UI_Main + "UIChooseChapter";
        public static readonly string UI_ChooseChapter_PageAB = UI_ROOT + UI_Main + "uichoosechapter".ToLower();


        /// <summary>
        /// 微信信息详情框
        /// </summary>
        public static readonly string UI_Wechat_Window = UI_ROOT + UI_Window + "UIWechatWindow";
        public static readonly string UI_Wechat_WindowAB = UI_ROOT + UI_Window + "uiwechatwindow".ToLower();


        /// <summary>
        /// 图片预览框
        /// </summary>
        public static readonly string UI_ImagePreview = UI_ROOT + UI_Window + "UIImgPreview";
        public static readonly string UI_ImagePreviewAB = UI_ROOT + UI_Window + "uiimgpreview".ToLower();

        /// <summary>
        /// The Notebook prefabs share "UI/Notebook/"; each one has a lowercase AB partner on the
        /// line below it.
        /// </summary>
        public static readonly string UI_Notebook_Main = UI_ROOT + UI_Notebook + "UINotebook";
        public static readonly string UI_Notebook_MainAB = UI_ROOT + UI_Notebook + "uinotebook".ToLower();

        public static readonly string UI_Notebook_Music_Detail = UI_ROOT + UI_Notebook + "UIMusicDetail";
        public static readonly string UI_Notebook_Music_DetailAB = UI_ROOT + UI_Notebook + "uimusicdetail".ToLower();

        public static readonly string UI_Notebook_Date_Detail = UI_ROOT + UI_Notebook + "UIDateDetail";
        public static readonly string UI_Notebook_Date_DetailAB = UI_ROOT + UI_Notebook + "uidatedetail".ToLower();

        public static readonly string UI_Notebook_Fragment = UI_ROOT + UI_Notebook + "UIFragment";
        public static readonly string UI_Notebook_FragmentAB = UI_ROOT + UI_Notebook + "uifragment".ToLower();

        /// <summary>
        /// "UI/SaveFile/UIStorySaveFile"; the folder segment and the prefab name differ.
        /// </summary>
        public static readonly string UI_Save_File = UI_ROOT + UI_SaveFile + "UIStorySaveFile";
        public static readonly string UI_Save_FileAB = UI_ROOT + UI_SaveFile + "uistorysavefile".ToLower();

        /// <summary>
        /// Goes under "UI/Popups/", like UI_Tip_Popup, which has no AB partner.
        /// </summary>
        public static readonly string UI_Generic_Popup = UI_ROOT + UI_Popup + "UIGenericPopup";
        public static readonly string UI_Generic_PopupAB = UI_ROOT + UI_Popup + "uigenericpopup".ToLower();

        /// <summary>
        /// A window prefab in "UI/Windows/", as are the settings, mail and WeChat windows.
        /// </summary>
        public static readonly string UI_Story_Review_Window = UI_ROOT + UI_Window + "UIStoryReviewWindow";
        public static readonly string UI_Story_Review_WindowAB = UI_ROOT + UI_Window + "uistoryreviewwindow".ToLower();

    }

    /// <summary>
    /// Unlike the readonly fields above, these are plain public static fields, so any assignment
    /// changes the color for every reader. Color32 channels are bytes in the range 0–255, and an
    /// alpha of 255 is fully opaque.
    /// </summary>
    public static class UIColor
    {
        public static Color32 WHITE = new Color32(255, 255, 255, 255);
        public static Color32 BLACK = new Color32(0, 0, 0, 255);
        public static Color32 RED = new Color32(255, 0, 0, 255);
        public static Color32 GREEN = new Color32(0, 255, 0, 255);
    }
}
