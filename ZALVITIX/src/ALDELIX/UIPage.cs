using UnityEngine.Events;

namespace ALDELIX
{
    /// <summary>
    /// A full-screen page. UIController shows one page at a time and keeps the ones opened before
    /// it hidden, to go back to.
    /// </summary>
    public class UIPage : UIPanel
    {
        /// <summary>
        /// Fires each time the page has opened or been shown again, once its animations are over.
        /// </summary>
        public UnityEvent AfterOpen = new UnityEvent();

        /// <summary>
        /// Runs once, when the page is created, before it opens.
        /// </summary>
        protected virtual void InitPage(object args = null)
        {
        }

        internal void Open(object args)
        {
            InitPage(args);
            PlayOpen(AfterOpen.Invoke);
        }

        /// <summary>
        /// Brings a hidden page back on screen.
        /// </summary>
        public virtual void Show()
        {
            gameObject.SetActive(true);
            PlayOpen(AfterOpen.Invoke);
        }

        internal void Hide()
        {
            PlayClose(() => gameObject.SetActive(false));
        }

        internal void Close()
        {
            PlayClose(() => Destroy(gameObject));
        }

        public void ClosePage()
        {
            UIController.Instance.ClosePage(this);
        }
    }
}
