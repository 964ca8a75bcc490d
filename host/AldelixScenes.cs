/*
 * Runs the ALDELIX game inside a host Session and supplies, by name or asset path, the scene
 * builders and UI prefabs that its loads ask for. Start reads the native block JSON from the
 * folder PrepareExample returns. It then hooks Fungus: save folder, per-command auto-play and
 * review handling, the say dialog's auto-play query and the save-slot loader. After that it maps
 * taps and reopens, registers everything, loads the client splash scene and runs Open. Open steps
 * the Engine until the client is ready, sends StartALDELIX and waits for the main page. Each
 * prefab factory builds a fresh GameObject tree through Node, Button and Text, usually adding the
 * page script after its children exist.
 */
using System;
using System.IO;
using ALDELIX;
using Fungus;
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using UnityEngine.UI;
using ZALVITIX.GraphicNovelClient;

namespace Host
{
    /// <summary>
    /// The chat-story game ALDELIX, opened from the client as the native app opens it. Its scenes
    /// (ALDELIX_Main and the chapter scene with its Fungus flowchart) come in scene bundles; here
    /// their builders make the root objects when the code loads them. Its UI prefabs are made in
    /// their plainest working form: the children and components that each page's code looks up.
    /// </summary>
    public static class AldelixScenes
    {
        /// <summary>
        /// Build indexes passed to SceneManager.RegisterScene together with the main and chapter
        /// scene names in Register.
        /// </summary>
        public const int MainScene = 10;
        public const int ChapterScene = 11;

        /// <summary>
        /// The client starts (splash and main scene) and the native app sends StartALDELIX with the
        /// native block; the game loads its main scene bundle and opens its main page.
        /// </summary>
        public static void Start(Session session, string nativeBlockFile)
        {
            // PrepareExample is given the native block's folder and returns the folder the block
            // file is then read from by its file name. The JSON is read once here and reused on
            // every later Open.
            var example = session.PrepareExample(Path.GetDirectoryName(Path.GetFullPath(nativeBlockFile)));
            var json = File.ReadAllText(Path.Combine(example, Path.GetFileName(nativeBlockFile)));
            // The game's fork of Fungus keeps its saves beside the player's data, stops auto-play at
            // the commands that wait for the player, keeps each line said for the story review and
            // plays on by itself while auto-play is on.
            Fungus.SaveManager.SavesFolder = () => CommonData.LocalArchiveDataPath + "FungusSaves/";
            // Runs before every Fungus command. The auto-play check comes first for all commands,
            // and only Say commands add a review item, with the character name and story text they
            // have as the command starts.
            Block.CommandStarting = command =>
            {
                AutoPlayManager.Instance.CheckAndTurnOff(command);
                if (command is Say say)
                    StoryReviewManager.Instance.CacheReviewItem(new StoryReviewManager.ReviewItem { character = say.CharacterName, content = say.StoryText });
            };
            // The delegate is evaluated each time the say dialog asks, so a change to
            // AutoPlayManager.Instance.IsOn takes effect at the next line without setting anything
            // again.
            SayDialog.AutoPlay = () => AutoPlayManager.Instance.IsOn;
            // A save of the game loads its chapter scene from the scene bundle under the reader.
            // Once it is up, what the game's Save wrote beside the slot is read back through the
            // game's readers: the Wechat and call logs and the scene data, then the story goes on
            // at the saved command, then the review (last, so the line said again is not listed
            // twice).
            Fungus.SaveManager.GameSceneLoader = (save, resume) =>
            {
                // Everything inside the callback waits for the scene load. The reader page below
                // is opened in the same call that starts the load, not from the callback.
                AssetBundleTool.Instance.LoadScene(save.SceneName, null, false, () =>
                {
                    // The slot's files share one prefix: the save point path followed by the key.
                    // For the key "slot3" under a folder F, the files read are
                    // "Fslot3_Wechat.json" and "Fslot3_Phonecall.json".
                    var slotFiles = ALDELIX.SaveManager.Instance.GetSavePointPath(save.SavePointKey) + save.SavePointKey;
                    WechatManager.Instance.ReadData(slotFiles + "_Wechat.json");
                    PhoneCallDataManager.Instance.ReadData(slotFiles + "_Phonecall.json");
                    // The scene data are restored before resume(), so the story goes on with the
                    // saved state already in place.
                    ALDELIX.SaveManager.Instance.LoadAndRestoreData(save.SavePointKey);
                    resume();
                    StoryReviewManager.Instance.Load(save.SavePointKey);
                });
                // ChapterInfo is set on the page instance that OpenPage returns, using the chapter
                // id stored in the save.
                var reader = UIController.Instance.OpenPage<UIReaderPage>(PrefabPath.UI_Reader_Page);
                reader.ChapterInfo = PlayerInfoController.Instance.GetChapterById(save.ChapterId);
            };
            // A tap on the screen reaches the Wechat window's touch mask when it is shown, else
            // the say dialog's input.
            session.OnTap = () =>
            {
                // The mask is looked up by name on each tap. GameObject.Find returns active
                // objects only, so a hidden touch mask lets the tap fall through to the dialog
                // inputs.
                var mask = GameObject.Find("touchMask");
                if (mask != null)
                {
                    // Invoking onClick runs the same listeners a real click would, including the
                    // EditorCall listener that WechatWindow adds to reach
                    // UIWechatWindow.OnMaskClick.
                    mask.GetComponent<Button>().onClick.Invoke();
                    return;
                }
                // Every active DialogInput is flagged, not just the first. With none in the scene,
                // the tap does nothing.
                foreach (var input in UnityEngine.Object.FindObjectsOfType<DialogInput>())
                    input.SetNextLineFlag();
            };
            // The user opens the game again from the native app's screens.
            session.OnOpen = () => Open(json);
            // Registration comes before the splash scene load and the first Open. Open waits for a
            // UIMainPage, which the MainPage factory registered here makes.
            ClientScenes.Register();
            Register();
            SceneManager.LoadScene(ClientScenes.SplashScene);
            // The first open runs synchronously inside Start. Later opens come through
            // session.OnOpen with the same JSON.
            Open(json);
        }

        /// <summary>Once the client is up, the native app sends StartALDELIX; the game opens its main page.</summary>
        private static void Open(string nativeBlock)
        {
            // Time.time is sampled before stepping, so the three seconds count from this call. The
            // message is sent only once a ClientInstaller exists and that time has also passed.
            var time = Time.time;
            Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ClientInstaller>() != null && Time.time > time + 3f);
            // The target is the object the "Loading" scene builder creates under the name
            // PELRIMEXClient.
            Engine.UnitySendMessage("PELRIMEXClient", "StartALDELIX", nativeBlock);
            // After the main page appears, the engine runs one more second so the page can finish
            // starting up.
            Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIMainPage>() != null);
            Engine.RunFor(1f);
        }

        /// <summary>
        /// Fills two tables: scene name and index to a builder run on load, and asset path to a
        /// factory that returns a new root GameObject. Start calls it once before any scene is
        /// loaded.
        /// </summary>
        public static void Register()
        {
            // The client's first scene, by the name the game loads when it goes back to the native app.
            SceneManager.RegisterScene("Loading", ClientScenes.SplashScene, () =>
            {
                AutoWire.Add<SplashScreenInstaller>(new GameObject("SplashScreenInstaller"));
                AutoWire.Add<ZALVITIX.Mobile.Control.ClientSceneManager>(new GameObject("ClientSceneManager"));
                // The object is given this name because Open sends StartALDELIX to it by that
                // name.
                new GameObject("PELRIMEXClient").AddComponent<PELRIMEX.Adapter.PELRIMEXClient>();
            });
            // Both ALDELIX scenes are built in code when loaded: BuildMain for the main scene,
            // BuildChapter for the chapter scene.
            SceneManager.RegisterScene("ALDELIX_Main", MainScene, BuildMain);
            SceneManager.RegisterScene("ALDELIX_Chapter1", ChapterScene, BuildChapter);
            Engine.Assets["uicanvas/UICanvas"] = UICanvas;
            Engine.Assets[PrefabPath.UI_MainPage] = MainPage;
            Engine.Assets[PrefabPath.UI_Reader_Page] = ReaderPage;
            Engine.Assets[PrefabPath.UI_Wechat_Window] = WechatWindow;
            Engine.Assets["UI/Wechat/ContactCell"] = ContactCell;
            Engine.Assets["UI/FungusUI/Mail/UIFungusMailBefore"] = MailBefore;
            Engine.Assets["UI/FungusUI/Mail/UIFungusMail"] = MailPopup;
            Engine.Assets[PrefabPath.UI_PhoneCallWindow] = PhoneCallWindow;
            Engine.Assets[PrefabPath.UI_Phone_Window] = PhoneWindow;
            Engine.Assets[PrefabPath.UI_Mail_Window] = MailWindow;
            Engine.Assets[PrefabPath.UI_PhoneCallRecordsWindow] = CallRecordsWindow;
            Engine.Assets[PrefabPath.UI_PhoneCallRecordCell] = CallRecordCell;
            Engine.Assets[PrefabPath.UI_WXFriend_Window] = FeedWindow;
            Engine.Assets[PrefabPath.UI_ImagePreview] = ImagePreview;
            Engine.Assets[PrefabPath.UI_ChooseChapter_Page] = ChooseChapterPage;
            Engine.Assets[PrefabPath.UI_Generic_Popup] = GenericPopup;
            Engine.Assets[PrefabPath.UI_Tip_Popup] = TipPopup;
            Engine.Assets[PrefabPath.UI_Setting_Window] = SettingWindow;
            // The two shop windows share one generic factory and differ only in component type,
            // object name and offer label.
            Engine.Assets[PrefabPath.UI_ReCoin_Window] = () => ShopWindow<UIReCoinWindow>("UIReCoinWindow", "coins");
            Engine.Assets[PrefabPath.UI_ReDiamond_Window] = () => ShopWindow<UIReDiamondWindow>("UIReDiamondWindow", "diamonds");
            Engine.Assets[PrefabPath.UI_Save_File] = SaveFileWindow;
            Engine.Assets[PrefabPath.UI_Story_Review_Window] = StoryReviewWindow;
            Engine.Assets[PrefabPath.UI_Notebook_Main] = NotebookWindow;
            Engine.Assets[PrefabPath.UI_Notebook_Music_Detail] = MusicDetail;
            Engine.Assets[PrefabPath.UI_Notebook_Date_Detail] = PostcardDetail;
            Engine.Assets[PrefabPath.UI_Notebook_Fragment] = Fragment;
            // The screenshot camera is a bare object with PELRIMEX.PrintScreen added through
            // AutoWire. The factory returns that component's GameObject.
            Engine.Assets["PrintScreen/PrintScreenCamera"] = () => AutoWire.Add<PELRIMEX.PrintScreen>(new GameObject("PrintScreenCamera")).gameObject;
            foreach (var cell in new[] { "ContactImageCell", "ContactMessageCell", "ContactVoiceCell", "MyImageCell", "MyMessageCell", "MyVoiceCell" })
            {
                // Each factory lambda keeps its own cell name. For example,
                // "UI/Wechat/MyVoiceCell" builds a cell named MyVoiceCell with its text on the
                // "me" side.
                var name = cell;
                Engine.Assets["UI/Wechat/" + name] = () => MessageCell(name);
            }
        }

        /// <summary>The main scene: the object that sets the game's logging up.</summary>
        private static void BuildMain()
        {
            // The main scene gets only this one object. Its pages come from the UI assets
            // registered above.
            new GameObject("Startup").AddComponent<Startup>();
        }

        /// <summary>A chapter scene: its camera, the stage, the story's dialogs and its flowchart.</summary>
        private static void BuildChapter()
        {
            // The MainCamera tag is what Camera.main looks for.
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            // Node creates Stage/Canvas and puts the Canvas on the child, not on Stage itself.
            Node(new GameObject("Stage"), "Canvas", typeof(Canvas));
            var say = new GameObject("SayDialog");
            // SayDialog and DialogInput share one object. The DialogInput is what session.OnTap
            // flags for the next line.
            say.AddComponent<SayDialog>();
            say.AddComponent<DialogInput>();
            new GameObject("MenuDialog").AddComponent<MenuDialog>();
            SampleStory.Build(new GameObject("Flowchart"));
        }

        /// <summary>The UI root, with the loading window the scene loads drive.</summary>
        private static GameObject UICanvas()
        {
            // The root and every child made through Node carry a RectTransform, so the whole tree
            // is laid out as UI.
            var canvas = new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas));
            var loading = Node(canvas, "UILoadingWindow", typeof(Canvas));
            Node(loading, "bg/Slider", typeof(Slider));
            Node(loading, "bg/Slider/HandleSlideArea/Handle/progress", typeof(Text));
            Text("bg/loadText/tip1", loading, "正在加载剧情……");
            Text("bg/loadText/tip2", loading, "请稍候");
            // Both tips are created just above, so this loop finds and hides both children of
            // bg/loadText.
            foreach (Transform tip in loading.transform.Find("bg/loadText")) tip.gameObject.SetActive(false);
            // AddComponent runs Awake at once on an active object, so adding the script after its
            // children lets any lookups it makes there find them.
            loading.AddComponent<UILoadingWindow>();
            canvas.AddComponent<UIMailFungusController>();
            return canvas;
        }

        private static GameObject MainPage()
        {
            // The button lists reuse the same child names (StartRead, LastRead, ChoiceRead), and
            // only the list path above them tells them apart.
            var page = new GameObject("UIMainPage", typeof(RectTransform), typeof(Opaque));
            Button(page, "LowerBtnList/StartRead", "Start");
            Button(page, "LowerBtnList/LastRead", "Load");
            Button(page, "LowerBtnList/ChoiceRead", "Chapters");
            Button(page, "RightBtnList/StartRead", "Phone");
            // The red dot is an Image child of the Phone button at RightBtnList/StartRead.
            Node(page, "RightBtnList/StartRead/red", typeof(Image));
            Button(page, "RightBtnList/LastRead", "Notebook");
            Button(page, "RightBtnList/ChoiceRead", "Settings");
            Button(page, "LeftBtnList/StartRead", "Voice pack");
            Button(page, "TopBtnList/StartRead/add", "+Coins");
            Node(page, "TopBtnList/StartRead/value", typeof(Text));
            Button(page, "TopBtnList/LastRead/add", "+Diamonds");
            Node(page, "TopBtnList/LastRead/value", typeof(Text));
            Button(page, "catBtn", "Cat");
            Node(page, "catBtn/catPartent/cat", typeof(Image));
            // catPartent was already made on the way to cat; because Node reuses existing
            // children, this call only adds its Image.
            Node(page, "catBtn/catPartent", typeof(Image));
            Node(page, "catBtn/dialog/bg/desc", typeof(Text));
            var back = Node(page, "BackNative");
            Button(back, "backBtn", "Back");
            // The return button is nested inside backBtn and starts inactive.
            Button(back, "backBtn/returnBtn", "Return to app").gameObject.SetActive(false);
            back.AddComponent<UIBackNative>();
            // UIMainPage is added last, after its whole tree exists. Its presence is what Open's
            // second wait checks for.
            page.AddComponent<UIMainPage>();
            return page;
        }

        private static GameObject ReaderPage()
        {
            var page = new GameObject("UIReaderPage", typeof(RectTransform), typeof(Opaque));
            // Here the script is added first, and its fields are then filled by field name through
            // Fields.Set with the objects made below, instead of being found by child path.
            var reader = page.AddComponent<UIReaderPage>();
            // RightMenu carries the DOTweenAnimation that fills doTweenAnimation. The phone,
            // notebook and settings buttons are its children.
            var menu = Node(page, "RightMenu", typeof(DG.Tweening.DOTweenAnimation));
            Fields.Set(reader, "doTweenAnimation", menu.GetComponent<DG.Tweening.DOTweenAnimation>());
            Fields.Set(reader, "btnMenuIn", Button(page, "btnMenuIn", "Hide menu"));
            Fields.Set(reader, "btnMenuOut", Button(page, "btnMenuOut", "Menu"));
            Fields.Set(reader, "btnReturn", Button(page, "btnReturn", "Return"));
            Fields.Set(reader, "btnPhone", Button(menu, "btnPhone", "Phone"));
            Node(menu, "btnPhone/red", typeof(Image));
            Fields.Set(reader, "btnBook", Button(menu, "btnBook", "Notebook"));
            Fields.Set(reader, "btnSettings", Button(menu, "btnSettings", "Settings"));
            var bottom = Node(page, "BottomButtons", typeof(CanvasGroup));
            Fields.Set(reader, "cgBottomButtons", bottom.GetComponent<CanvasGroup>());
            Fields.Set(reader, "btnLoad", Button(bottom, "btnLoad", "Load"));
            Fields.Set(reader, "btnSave", Button(bottom, "btnSave", "Save"));
            Fields.Set(reader, "btnAuto", Button(bottom, "btnAuto", "Auto"));
            Fields.Set(reader, "btnFastforward", Button(bottom, "btnFastforward", "Skip"));
            Fields.Set(reader, "btnReview", Button(bottom, "btnReview", "Review"));
            Fields.Set(reader, "btnCloseAuto", Button(page, "btnCloseAuto", "Stop auto"));
            Fields.Set(reader, "btnBuyCV", Button(page, "btnBuyCV", "Voice pack"));
            // Node called without component types returns the existing object, so these two lines
            // only deactivate buttons made above.
            Node(page, "btnCloseAuto").SetActive(false);
            Node(page, "btnBuyCV").SetActive(false);
            return page;
        }

        private static GameObject WechatWindow()
        {
            var window = new GameObject("UIWechatWindow", typeof(RectTransform), typeof(Opaque));
            // The contact list gets a ToggleGroup, and its Content child sizes itself with a
            // ContentSizeFitter.
            Node(window, "bg/Contacts", typeof(ToggleGroup));
            Node(window, "bg/Contacts/Content", typeof(ContentSizeFitter));
            Node(window, "bg/right/Messages/Content");
            Button(window, "bg/home", "Home");
            var wechat = window.AddComponent<UIWechatWindow>();
            // This is the object session.OnTap finds by the name "touchMask". The EditorCall below
            // sends its click to UIWechatWindow.OnMaskClick.
            wechat.touchMask = Button(window, "touchMask", "Tap to go on").gameObject;
            EditorCall.On(wechat.touchMask, wechat, nameof(UIWechatWindow.OnMaskClick));
            // The options field takes the MenuDialog on its own child named "options".
            wechat.options = Node(window, "options", typeof(MenuDialog)).GetComponent<MenuDialog>();
            return window;
        }

        /// <summary>A contact of the Wechat list: a toggle with the contact's icon and name.</summary>
        private static GameObject ContactCell()
        {
            var cell = new GameObject("ContactCell", typeof(RectTransform), typeof(Image), typeof(Toggle));
            Node(cell, "Image", typeof(Image));
            var callback = cell.AddComponent<ContactCellCallback>();
            // The cell's own Toggle goes to the callback, and the name text comes from its child
            // "Name".
            callback.toggle = cell.GetComponent<Toggle>();
            callback.contactNameText = Node(cell, "Name", typeof(Text)).GetComponent<Text>();
            return cell;
        }

        /// <summary>A message of a Wechat thread (the contact's or the player's): its text, its
        /// picture, and a tap to play its voice or preview its picture.</summary>
        private static GameObject MessageCell(string name)
        {
            var cell = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
            var callback = cell.AddComponent<MessageCellCallback>();
            // The side comes from the name's prefix: "MyImageCell" gives the "me" child and
            // "ContactVoiceCell" the "contact" child. Only names containing "Image" also get a
            // picture child.
            var side = name.StartsWith("My") ? "me" : "contact";
            callback.textMsgContent = Node(cell, side, typeof(Text), typeof(ContentSizeFitter)).GetComponent<Text>();
            if (name.Contains("Image")) callback.picture = Node(cell, "picture", typeof(Image)).GetComponent<Image>();
            // EditorCall reads the Button on the same object, which this cell already has from its
            // constructor.
            EditorCall.On(cell, callback, nameof(MessageCellCallback.OnClick));
            return cell;
        }

        /// <summary>The mail that comes in during the story, closed: a tap opens it.</summary>
        private static GameObject MailBefore()
        {
            // The closed and opened mail objects have no script of their own. Only the child names
            // and the Image and Button components are set here.
            var before = new GameObject("UIFungusMailBefore", typeof(RectTransform), typeof(Image), typeof(Button));
            Text("mail", before, "New mail");
            return before;
        }

        /// <summary>The mail opened: its names and text; a tap closes it.</summary>
        private static GameObject MailPopup()
        {
            var mail = new GameObject("UIFungusMail", typeof(RectTransform), typeof(Image), typeof(Button));
            Node(mail, "sendName", typeof(Text));
            Node(mail, "receiveName", typeof(Text));
            Node(mail, "desc", typeof(Text));
            return mail;
        }

        private static GameObject PhoneCallWindow()
        {
            var window = new GameObject("UIPhoneCallWindow", typeof(RectTransform), typeof(Opaque));
            // There are two Portrait images, one under Info and one under PhoneCallDialog with the
            // caller's name below it. Their paths keep them apart.
            Node(window, "Info/Portrait", typeof(Image));
            Node(window, "Info/Name", typeof(Text));
            Node(window, "Info/CallDuration", typeof(Text));
            Node(window, "PhoneCallDialog/Portrait", typeof(Image));
            Node(window, "PhoneCallDialog/Portrait/Name", typeof(Text));
            Node(window, "PhoneCallDialog/ContentText", typeof(Text));
            Button(window, "AnswerButton", "Answer");
            Button(window, "DialogContinueButton", "Go on");
            Button(window, "HangupButton", "Hang up");
            window.AddComponent<UIPhoneCallWindow>();
            return window;
        }

        /// <summary>The phone's home screen: its apps, each greyed when empty, two with red dots.</summary>
        private static GameObject PhoneWindow()
        {
            var window = new GameObject("UIPhoneWindow", typeof(RectTransform), typeof(Opaque));
            Button(window, "bg/home", "Home");
            // Each entry is "object:label", split at ':'. "wxBtn:Wechat" makes the button bg/wxBtn
            // labelled Wechat, with a grey Image child at bg/wxBtn/grey.
            foreach (var app in new[] { "mailBtn:Mail", "wxBtn:Wechat", "phoneBtn:Calls", "wxfBtn:Feed" })
            {
                var parts = app.Split(':');
                Button(window, "bg/" + parts[0], parts[1]);
                Node(window, "bg/" + parts[0] + "/grey", typeof(Image));
            }
            // Only the calls and feed buttons get a red child, which is a Text rather than an
            // Image.
            Text("bg/phoneBtn/red", window, "new");
            Text("bg/wxfBtn/red", window, "new");
            window.AddComponent<UIPhoneWindow>();
            return window;
        }

        /// <summary>The mail app: received and sent tabs, one mail a page.</summary>
        private static GameObject MailWindow()
        {
            var window = new GameObject("UIMailWindow", typeof(RectTransform), typeof(Opaque));
            Button(window, "bg/home", "Home");
            // Both tab toggles join this group. Toggle1 is switched on only after both exist, so
            // the group starts with the received tab chosen.
            var group = Node(window, "bg/toggles", typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            foreach (var tab in new[] { "Toggle1:Received", "Toggle2:Sent" })
            {
                var parts = tab.Split(':');
                var toggle = Node(window, "bg/toggles/" + parts[0], typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
                Text("Label", toggle.gameObject, parts[1]);
                toggle.group = group;
            }
            window.transform.Find("bg/toggles/Toggle1").GetComponent<Toggle>().isOn = true;
            // The paging arrows use the same "name:label" form, and each gets its own grey Image.
            foreach (var side in new[] { "leftBtn:<", "rightBtn:>" })
            {
                var parts = side.Split(':');
                Button(window, "bg/btns/" + parts[0], parts[1]);
                Node(window, "bg/btns/" + parts[0] + "/grey", typeof(Image));
            }
            // There is one mail view, with four Text children for the sender, receiver, body and
            // page.
            foreach (var field in new[] { "sendName", "receiveName", "desc", "page" })
                Node(window, "bg/item/" + field, typeof(Text));
            window.AddComponent<UIMailWindow>();
            return window;
        }

        private static GameObject CallRecordsWindow()
        {
            var window = new GameObject("UIPhoneRecordsWindow", typeof(RectTransform), typeof(Opaque));
            Button(window, "bg/home", "Home");
            // The list is an empty parent with no components besides its RectTransform.
            Node(window, "bg/list");
            window.AddComponent<UIPhoneCallRecordWindow>();
            return window;
        }

        private static GameObject CallRecordCell()
        {
            // The record cell has no script, only the Name and Content texts.
            var cell = new GameObject("UIPhoneCallRecordCell", typeof(RectTransform));
            Node(cell, "Name", typeof(Text));
            Node(cell, "Content", typeof(Text));
            return cell;
        }

        /// <summary>The social feed: the post list (one post row as the template), the editor
        /// of the player's post and the reply picker.</summary>
        private static GameObject FeedWindow()
        {
            var window = new GameObject("UIWXFriendWindow", typeof(RectTransform), typeof(Opaque));
            // _itemList is set to an empty list right as the component is added, before any
            // children are built.
            window.AddComponent<UIWXFriendWindow>()._itemList = new System.Collections.Generic.List<ScrollRectItem>();
            Button(window, "bg/home", "Home");
            Button(window, "bg/littlebg/wechatbg/edit", "Post");
            Text("bg/littlebg/wechatbg/edit/red", window, "new");
            // The single post row sits at bg/normalbg/Viewport/Content/item. Its UIWXFScrollItem
            // is added after all of its children exist.
            var post = Node(window, "bg/normalbg/Viewport/Content/item", typeof(ContentSizeFitter));
            Node(post, "top/icon", typeof(Image));
            Node(post, "top/name", typeof(Text));
            Button(post, "top/likeBtn", "Like");
            Node(post, "top/likeBtn/disable", typeof(Image));
            Button(post, "top/replyBtn", "Reply");
            Node(post, "desc", typeof(Text));
            Node(post, "image/picture", typeof(Image));
            Node(post, "replyScroll", typeof(ContentSizeFitter));
            Node(post, "replyScroll/item", typeof(Text));
            post.AddComponent<UIWXFScrollItem>();
            // The editor and reply panels are Image plus Button overlays, each with one template
            // item, and both are deactivated once built.
            var edit = Node(window, "bg/wxedit", typeof(Image), typeof(Button));
            Button(edit, "upbg/sendBtn", "Send");
            var choice = Node(edit, "upbg/wxcatScroll/Viewport/Content/item", typeof(Image), typeof(Button));
            Node(choice, "value", typeof(Text));
            Node(choice, "selected", typeof(Image));
            edit.SetActive(false);
            var reply = Node(window, "bg/replybg", typeof(Image), typeof(Button));
            // The inner Node returns the tableList/item object, so the outer call puts "value"
            // under that item.
            Node(Node(reply, "tableList/item", typeof(Image), typeof(Button)), "value", typeof(Text));
            reply.SetActive(false);
            return window;
        }

        private static GameObject ImagePreview()
        {
            // A click on the window's own Button calls UIImgPreview.OnClick, and the image field
            // is the child "image".
            var window = new GameObject("UIImgPreview", typeof(RectTransform), typeof(Opaque), typeof(Image), typeof(Button));
            var preview = window.AddComponent<UIImgPreview>();
            preview.image = Node(window, "image", typeof(Image)).GetComponent<Image>();
            EditorCall.On(window, preview, nameof(UIImgPreview.OnClick));
            return window;
        }

        /// <summary>The chapter list: six chapters a page, the chosen one described on the right.</summary>
        private static GameObject ChooseChapterPage()
        {
            var page = new GameObject("UIChooseChapter", typeof(RectTransform), typeof(Opaque));
            var chooser = page.AddComponent<UIChooseChapter>();
            Fields.Set(chooser, "btnReturn", Button(page, "btnReturn", "Return"));
            Fields.Set(chooser, "btnPrevious", Button(page, "btnPrevious", "Previous page"));
            Fields.Set(chooser, "btnNext", Button(page, "btnNext", "Next page"));
            Fields.Set(chooser, "btnRead", Button(page, "btnRead", "Read"));
            Fields.Set(chooser, "goPreviousGrey", Node(page, "goPreviousGrey", typeof(Image)));
            Fields.Set(chooser, "goNextGrey", Node(page, "goNextGrey", typeof(Image)));
            Fields.Set(chooser, "textPages", Node(page, "textPages", typeof(Text)).GetComponent<Text>());
            Fields.Set(chooser, "chapterbg", Node(page, "chapterbg", typeof(Image)).GetComponent<Image>());
            Fields.Set(chooser, "textChapterId", Node(page, "textChapterId", typeof(Text)).GetComponent<Text>());
            Fields.Set(chooser, "textChapterTitle", Node(page, "textChapterTitle", typeof(Text)).GetComponent<Text>());
            Fields.Set(chooser, "textChapterIntro", Node(page, "textChapterIntro", typeof(Text)).GetComponent<Text>());
            // There are six slots, chapter1 to chapter6. Each btnItem has an empty label whose
            // "Text" child becomes that slot's textChapterTitle.
            var items = new ChapterSelectItem[6];
            for (int i = 0; i < items.Length; i++)
            {
                var item = Node(page, "Chapters/chapter" + (i + 1));
                items[i] = item.AddComponent<ChapterSelectItem>();
                Fields.Set(items[i], "btnItem", Button(item, "btnItem", ""));
                Fields.Set(items[i], "textChapterTitle", item.transform.Find("btnItem/Text").GetComponent<Text>());
                Fields.Set(items[i], "btnPremium", Button(item, "btnPremium", "Buy"));
            }
            // The array is assigned after the loop, so the field gets all six items at once.
            Fields.Set(chooser, "chapterSelectItem", items);
            return page;
        }

        /// <summary>The popup with a title, a text and either one button or two.</summary>
        private static GameObject GenericPopup()
        {
            var popup = new GameObject("UIGenericPopup", typeof(RectTransform));
            var generic = popup.AddComponent<UIGenericPopup>();
            Fields.Set(generic, "textTitle", Node(popup, "Background1/Title", typeof(Text)).GetComponent<Text>());
            Fields.Set(generic, "textContent", Node(popup, "Background1/Content", typeof(Text)).GetComponent<Text>());
            Fields.Set(generic, "confirmBtn", Button(popup, "Background1/ButtonList/Confirm", "OK"));
            Fields.Set(generic, "yesBtn", Button(popup, "Background1/ButtonList/Yes", "Yes"));
            Fields.Set(generic, "noBtn", Button(popup, "Background1/ButtonList/No", "No"));
            // All three buttons are built, and Yes and No start inactive, leaving only OK shown.
            Node(popup, "Background1/ButtonList/Yes").SetActive(false);
            Node(popup, "Background1/ButtonList/No").SetActive(false);
            return popup;
        }

        private static GameObject TipPopup()
        {
            var popup = new GameObject("UITipPopup", typeof(RectTransform));
            Text("Content", popup, "星钻不足，是否充值？");
            Button(popup, "ButtonList/Confirm", "OK");
            Button(popup, "ButtonList/Cancle", "Cancel");
            popup.AddComponent<UITipPopup>();
            return popup;
        }

        private static GameObject SettingWindow()
        {
            var window = new GameObject("UISettingWindow", typeof(RectTransform));
            // Each volume slider sits beside its own Label under Sliders, and UISettingWindow is
            // added after them.
            Text("Sliders/music/Label", window, "Music");
            Node(window, "Sliders/music/Slider", typeof(Slider));
            Text("Sliders/sound/Label", window, "Sound");
            Node(window, "Sliders/sound/Slider", typeof(Slider));
            Button(window, "CloseBtn", "Close");
            window.AddComponent<UISettingWindow>();
            return window;
        }

        /// <summary>The coin or diamond shop: a tap outside closes it, four offers.</summary>
        private static GameObject ShopWindow<T>(string name, string what) where T : UIWindow
        {
            var window = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
            // For UIReCoinWindow with "coins", the offers are bg/item/offer10 to offer60, labelled
            // "+10 coins" to "+60 coins".
            foreach (var amount in new[] { 10, 20, 30, 60 })
                Button(window, "bg/item/offer" + amount, "+" + amount + " " + what);
            window.AddComponent<T>();
            return window;
        }

        /// <summary>The save and load window: six slots a page, twelve in all.</summary>
        private static GameObject SaveFileWindow()
        {
            var window = new GameObject("UIStorySaveFile", typeof(RectTransform), typeof(Opaque));
            Button(window, "BackReader", "Back");
            Button(window, "PageReaderList/LeftReader", "Previous page");
            Button(window, "PageReaderList/RightReader", "Next page");
            foreach (var slot in new[] { "LeftTop", "MidTop", "RightTop", "LeftBottom", "MidBottom", "RightBottom" })
            {
                // The six slots are LeftTopReader to RightBottomReader, each an Image plus Button
                // with a picture, a placeholder and the save's name and time.
                var item = Node(window, "SaveFileList/" + slot + "Reader", typeof(Image), typeof(Button));
                Node(item, "Image/PictureReader", typeof(Image));
                Node(item, "Image/PlaceHoldReader/NoDataReader", typeof(Image));
                Node(item, "Image/PlaceHoldReader/LockReader", typeof(Image));
                // PlaceHoldReader already exists from the two paths above it, so this call only
                // adds its Image.
                Node(item, "Image/PlaceHoldReader", typeof(Image));
                Node(item, "Image/SaveNameReader", typeof(Text));
                Node(item, "Image/SaveTimeReader", typeof(Text));
            }
            window.AddComponent<UISaveFile>();
            return window;
        }

        private static GameObject StoryReviewWindow()
        {
            var window = new GameObject("UIStoryReviewWindow", typeof(RectTransform), typeof(Opaque));
            var review = window.AddComponent<UIStoryReviewWindow>();
            Fields.Set(review, "textChapterId", Node(window, "textChapterId", typeof(Text)).GetComponent<Text>());
            Fields.Set(review, "textChapterTitle", Node(window, "textChapterTitle", typeof(Text)).GetComponent<Text>());
            Fields.Set(review, "btnReturn", Button(window, "btnReturn", "Return"));
            Fields.Set(review, "scrollRect", Node(window, "Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>());
            Fields.Set(review, "goContent", Node(window, "Scroll/Content"));
            // The review line template is built by Engine.BuildAsset from this lambda and stored
            // in prefabStoryReviewItem. It is not placed under the window.
            Fields.Set(review, "prefabStoryReviewItem", Engine.BuildAsset(() =>
            {
                var item = new GameObject("line", typeof(RectTransform));
                var line = item.AddComponent<UIStoryReviewItem>();
                Fields.Set(line, "textCharacter", Node(item, "character", typeof(Text)).GetComponent<Text>());
                Fields.Set(line, "textSay", Node(item, "say", typeof(Text)).GetComponent<Text>());
                return item;
            }));
            return window;
        }

        /// <summary>The notebook: four tabs (music posters, recipes, postcards, diary), each with
        /// its items and page buttons; a tab button carries a dot for news.</summary>
        private static GameObject NotebookWindow()
        {
            var window = new GameObject("UINotebook", typeof(RectTransform), typeof(Opaque));
            Button(window, "LeftBtnList/ReturnRead", "Return");
            // The tab on top is the last panel: the music tab first.
            foreach (var tab in new[] { "GirlFriend:Recipes", "Date:Postcards", "GlassHouse:Diary", "Music:Music" })
            {
                var parts = tab.Split(':');
                Button(window, "RightBtnList/" + parts[0] + "Read", parts[1]);
                // Each tab button's news dot is its Image child, and it starts hidden.
                Node(window, "RightBtnList/" + parts[0] + "Read/Image", typeof(Image)).SetActive(false);
                var panel = Node(window, "TabGroup/" + parts[0] + "Tab", typeof(Opaque));
                Button(panel, "PageBtnList/LeftRead", "<");
                Button(panel, "PageBtnList/RightRead", ">");
            }
            // Item buttons are made only for the Music tab (four) and the Date tab (six), each
            // with a hidden Image. The other two tabs get a left and a right image instead.
            foreach (var slot in new[] { "MusicTab/LeftTop", "MusicTab/LeftBottom", "MusicTab/RightTop", "MusicTab/RightBottom",
                "DateTab/LeftTop", "DateTab/LeftMid", "DateTab/LeftBottom", "DateTab/RightTop", "DateTab/RightMid", "DateTab/RightBottom" })
                Node(Button(window, "TabGroup/" + slot + "Read", "").gameObject, "Image", typeof(Image)).SetActive(false);
            foreach (var tab in new[] { "GirlFriend", "GlassHouse" })
            {
                Node(window, "TabGroup/" + tab + "Tab/LeftImage", typeof(Image));
                Node(window, "TabGroup/" + tab + "Tab/RightImage", typeof(Image));
            }
            window.AddComponent<UINotebook>();
            return window;
        }

        private static GameObject MusicDetail()
        {
            var window = new GameObject("UIMusicDetail", typeof(RectTransform), typeof(Opaque));
            Button(window, "LeftBtnList/ReturnRead", "Return");
            Button(window, "RightBtnList/ShareRead", "Share");
            Button(window, "PageBtnList/LeftRead", "<");
            Button(window, "PageBtnList/RightRead", ">");
            Button(window, "MusicBtnList/PlayRead", "Play");
            Node(window, "MusicBtnList/SliderRead", typeof(Slider));
            Node(window, "MusicBtnList/ProcessTextRead", typeof(Text));
            Node(window, "MusicBtnList/MusicImageRead", typeof(Image));
            Node(window, "MusicBtnList/MusicTextRead", typeof(Text));
            // UIMusicDetail goes through AutoWire.Add, while the other notebook windows use a
            // plain AddComponent.
            AutoWire.Add<UIMusicDetail>(window);
            return window;
        }

        private static GameObject PostcardDetail()
        {
            var window = new GameObject("UIDateDetail", typeof(RectTransform), typeof(Opaque));
            Button(window, "LeftBtnList/ReturnRead", "Return");
            Button(window, "RightBtnList/ShareRead", "Share");
            Button(window, "RightBtnList/SaveRead", "Save picture");
            Button(window, "PageBtnList/LeftRead", "<");
            Button(window, "PageBtnList/RightRead", ">");
            Node(window, "PostcardDetailRead", typeof(Image));
            window.AddComponent<UIDateDetail>();
            return window;
        }

        /// <summary>The note that slides in when the story gives the player a collectible.</summary>
        private static GameObject Fragment()
        {
            var fragment = new GameObject("UIFragment", typeof(RectTransform));
            var ui = fragment.AddComponent<UIFragment>();
            // The three images are assigned to the script's fields directly. The content text is
            // only created by name.
            ui.fragmentImage = Node(fragment, "image", typeof(Image)).GetComponent<Image>();
            ui.fragmentImageGreen = Node(fragment, "green", typeof(Image)).GetComponent<Image>();
            ui.fragmentImageYellow = Node(fragment, "yellow", typeof(Image)).GetComponent<Image>();
            Node(fragment, "content", typeof(Text));
            return fragment;
        }

        /// <summary>A button with its label in a child "Text".</summary>
        private static Button Button(GameObject root, string path, string label)
        {
            // The label is a child named "Text", which ChooseChapterPage finds again as
            // btnItem/Text.
            var button = Node(root, path, typeof(Image), typeof(Button));
            Text("Text", button, label);
            return button.GetComponent<Button>();
        }

        /// <summary>The object at the path below the root (made, with the ones on the way, if
        /// missing), with the given components added.</summary>
        public static GameObject Node(GameObject root, string path, params Type[] components)
        {
            // Walks the path one segment at a time and reuses the first child with each name. For
            // "a/b/c" under a root that only has "a", it keeps a, then makes b and c.
            var t = root.transform;
            foreach (var name in path.Split('/'))
            {
                var child = t.Find(name);
                if (child == null)
                {
                    child = new GameObject(name, typeof(RectTransform)).transform;
                    // With worldPositionStays false, the new child keeps its local values, so it
                    // sits at its parent's origin.
                    child.SetParent(t, false);
                }
                t = child;
            }
            foreach (var type in components)
                if (t.GetComponent(type) == null) t.gameObject.AddComponent(type);
            return t.gameObject;
        }

        private static Text Text(string path, GameObject root, string text)
        {
            // Because Text goes through Node, calling it again on an existing path only overwrites
            // the text.
            var label = Node(root, path, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }
    }

    /// <summary>
    /// A call that a scene author sets on a button in the editor (Unity keeps it with the prefab):
    /// a click calls the named method of the target component.
    /// </summary>
    public class EditorCall : MonoBehaviour
    {
        /// <summary>
        /// Set once by On. The method is looked up by name only when the button is clicked.
        /// </summary>
        public Component target;
        public string method;

        public static void On(GameObject button, Component target, string method)
        {
            var call = button.AddComponent<EditorCall>();
            call.target = target;
            call.method = method;
        }

        private void Awake()
        {
            // The lambda reads target and method at click time, so it sees the values On sets
            // after AddComponent has already run Awake. GetMethod(string) finds public methods
            // only, and Invoke passes no arguments, so the named method must be public and take no
            // parameters. A name with several overloads throws at click time.
            GetComponent<Button>().onClick.AddListener(() => target.GetType().GetMethod(method).Invoke(target, null));
        }
    }
}
