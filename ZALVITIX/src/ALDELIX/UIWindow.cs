using UnityEngine;
using UnityEngine.Events;

namespace ALDELIX
{
    /// <summary>
    /// A window over the current page. UIController stacks windows; the top one is the active one.
    /// </summary>
    public class UIWindow : UIPanel
    {
        public UnityEvent OnOpen = new UnityEvent();
        public UnityEvent OnShow = new UnityEvent();
        public UnityEvent OnClose = new UnityEvent();
        public UnityEvent OnHide = new UnityEvent();

        /// <summary>
        /// The backdrop laid under the window, removed with it.
        /// </summary>
        internal GameObject Blocker;

        /// <summary>
        /// Runs once, when the window is created, with the argument it was opened with.
        /// </summary>
        protected virtual void InitWindow(object arg = null)
        {
        }

        internal void Open(object arg)
        {
            InitWindow(arg);
            OnOpen.Invoke();
            PlayOpen(null);
        }

        internal void Show()
        {
            gameObject.SetActive(true);
            OnShow.Invoke();
            PlayOpen(null);
        }

        internal void Hide()
        {
            OnHide.Invoke();
            PlayClose(() => gameObject.SetActive(false));
        }

        internal void Close()
        {
            OnClose.Invoke();
            if (Blocker != null)
            {
                Destroy(Blocker);
            }
            PlayClose(() => Destroy(gameObject));
        }
    }
}
