using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ALDELIX
{
    /// <summary>
    /// Opens and closes pages, windows and popups under the "UICanvas" root, from a prefab path in
    /// Resources or from a prefab object. An open by path returns null when Resources has no such
    /// prefab; the callers then load it from its asset bundle and open the object.
    /// One page is current; the pages opened before it stay hidden and BackToLastPage returns to
    /// them. Windows stack over the page, and popups over everything.
    /// </summary>
    public class UIController : COMSingleton<UIController>
    {
        private static Transform uiRoot;

        private readonly Dictionary<Type, UIPage> pageDict = new Dictionary<Type, UIPage>();
        private readonly List<UIPage> pageHistory = new List<UIPage>();
        private readonly List<UIWindow> windows = new List<UIWindow>();
        private UIPage currentPage;

        /// <summary>
        /// The "UICanvas" object that every page, window and popup is put under.
        /// </summary>
        public static Transform UIRoot
        {
            get
            {
                if (uiRoot == null)
                {
                    GameObject canvas = GameObject.Find(Tags.UICanvas);
                    uiRoot = canvas != null ? canvas.transform : null;
                }
                return uiRoot;
            }
        }

        /// <summary>
        /// Prefab path of the page that BackToLastPage opens when no page is left to go back to.
        /// </summary>
        public string MainPage { get; set; }

        /// <summary>
        /// The open pages by type, the current one and the hidden ones.
        /// </summary>
        public Dictionary<Type, UIPage> PageDict
        {
            get { return pageDict; }
        }

        public UIPage CurrentPage
        {
            get { return currentPage; }
        }

        /// <summary>
        /// The top window, or null when no window is open.
        /// </summary>
        public UIWindow ActiveUIPanel
        {
            get
            {
                windows.RemoveAll(w => w == null);
                return windows.Count > 0 ? windows[windows.Count - 1] : null;
            }
        }

        /// <summary>
        /// Makes the UI root from the UICanvas prefab when the scene has none; the root stays
        /// across scene loads. Without the prefab in Resources it comes from its asset bundle, later.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (UIRoot != null)
            {
                return;
            }
            GameObject prefab = Resources.Load<GameObject>(PrefabPath.UI_CANVAS);
            if (prefab != null)
            {
                CreateRoot(prefab);
            }
            else
            {
                Singleton<AssetBundleTool>.Instance.LoadAssetBundle(this, PrefabPath.UI_CANVASAB, (bundle) =>
                {
                    CreateRoot(bundle.LoadAsset<GameObject>(Tags.UICanvas));
                });
            }
        }

        private static void CreateRoot(GameObject prefab)
        {
            if (prefab == null || UIRoot != null)
            {
                return;
            }
            GameObject canvas = Instantiate(prefab);
            canvas.name = Tags.UICanvas;
            DontDestroyOnLoad(canvas);
            uiRoot = canvas.transform;
        }

        private T Create<T>(GameObject prefab) where T : Component
        {
            GameObject go = Instantiate(prefab, UIRoot, false);
            go.name = prefab.name;
            return go.GetOrAddComponent<T>();
        }

        #region Pages

        public T OpenPage<T>(string path, object args = null) where T : UIPage
        {
            UIPage page;
            if (pageDict.TryGetValue(typeof(T), out page) && page != null)
            {
                return OpenPage<T>(page.gameObject, args);
            }
            GameObject prefab = Resources.Load<GameObject>(path);
            return prefab == null ? null : OpenPage<T>(prefab, args);
        }

        /// <summary>
        /// Makes the page current and hides the one before it. A page of that type already open is
        /// shown again rather than made twice.
        /// </summary>
        public T OpenPage<T>(GameObject prefab, object args = null) where T : UIPage
        {
            if (prefab == null)
            {
                return null;
            }
            UIPage page;
            if (pageDict.TryGetValue(typeof(T), out page) && page != null)
            {
                if (page != currentPage)
                {
                    pageHistory.Remove(page);
                    HideCurrentPage();
                    currentPage = page;
                    page.Show();
                }
                return (T)page;
            }

            T newPage = Create<T>(prefab);
            HideCurrentPage();
            pageDict[newPage.GetType()] = newPage;
            currentPage = newPage;
            newPage.Open(args);
            return newPage;
        }

        private void HideCurrentPage()
        {
            if (currentPage != null)
            {
                pageHistory.Add(currentPage);
                currentPage.Hide();
            }
        }

        /// <summary>
        /// Closes the current page and shows the one opened before it, or the main page when none
        /// is left.
        /// </summary>
        public void BackToLastPage()
        {
            UIPage closing = currentPage;
            currentPage = null;
            if (closing != null)
            {
                pageDict.Remove(closing.GetType());
                closing.Close();
            }
            while (pageHistory.Count > 0)
            {
                UIPage last = pageHistory[pageHistory.Count - 1];
                pageHistory.RemoveAt(pageHistory.Count - 1);
                if (last != null)
                {
                    currentPage = last;
                    last.Show();
                    return;
                }
            }
            if (!string.IsNullOrEmpty(MainPage))
            {
                OpenPage<UIPage>(Resources.Load<GameObject>(MainPage));
            }
        }

        internal void ClosePage(UIPage page)
        {
            if (page == currentPage)
            {
                BackToLastPage();
                return;
            }
            pageHistory.Remove(page);
            pageDict.Remove(page.GetType());
            page.Close();
        }

        #endregion

        #region Windows

        public T OpenWindow<T>(string path, object arg = null, bool overlay = true, bool hideBack = false, bool closeBack = false) where T : UIWindow
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            return prefab == null ? null : OpenWindow<T>(prefab, arg, overlay, hideBack, closeBack);
        }

        /// <summary>
        /// Puts a new window on top. overlay lays the UIBlocker backdrop under it; hideBack hides
        /// the window below until this one closes, closeBack closes it.
        /// </summary>
        public T OpenWindow<T>(GameObject prefab, object arg = null, bool overlay = true, bool hideBack = false, bool closeBack = false) where T : UIWindow
        {
            if (prefab == null)
            {
                return null;
            }
            UIWindow back = ActiveUIPanel;
            if (back != null)
            {
                if (closeBack)
                {
                    CloseWindow(back);
                }
                else if (hideBack)
                {
                    back.Hide();
                }
            }

            GameObject blocker = overlay ? Resources.Load<GameObject>(PrefabPath.UI_Blocker) : null;
            if (blocker != null)
            {
                blocker = Instantiate(blocker, UIRoot, false);
                blocker.name = Tags.UIBlocker;
            }
            T window = Create<T>(prefab);
            window.Blocker = blocker;
            windows.Add(window);
            window.Open(arg);
            return window;
        }

        /// <summary>
        /// Closes the top window and shows the one below again if it was hidden.
        /// </summary>
        public void CloseCurrentWindow()
        {
            UIWindow top = ActiveUIPanel;
            if (top != null)
            {
                CloseWindow(top);
                ShowTopWindow();
            }
        }

        /// <summary>
        /// Closes the topmost window of that type.
        /// </summary>
        public void CloseWindowByType<T>() where T : UIWindow
        {
            UIWindow top = ActiveUIPanel;
            for (int i = windows.Count - 1; i >= 0; i--)
            {
                if (windows[i] is T)
                {
                    UIWindow window = windows[i];
                    CloseWindow(window);
                    if (window == top)
                    {
                        ShowTopWindow();
                    }
                    return;
                }
            }
        }

        private void CloseWindow(UIWindow window)
        {
            windows.Remove(window);
            window.Close();
        }

        private void ShowTopWindow()
        {
            UIWindow top = ActiveUIPanel;
            if (top != null && !top.gameObject.activeSelf)
            {
                top.Show();
            }
        }

        #endregion

        #region Popups

        public T OpenPopup<T>(string path, UnityAction confirm = null, UnityAction refuse = null, UnityAction cancel = null) where T : UIPopup
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            return prefab == null ? null : OpenPopup<T>(prefab, confirm, refuse, cancel);
        }

        public T OpenPopup<T>(GameObject prefab, UnityAction confirm = null, UnityAction refuse = null, UnityAction cancel = null) where T : UIPopup
        {
            if (prefab == null)
            {
                return null;
            }
            T popup = Create<T>(prefab);
            popup.ConfirmAction = confirm;
            popup.RefuseAction = refuse;
            popup.CancelAction = cancel;
            popup.Open();
            return popup;
        }

        #endregion
    }
}
