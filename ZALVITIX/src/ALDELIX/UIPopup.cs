using UnityEngine.Events;

namespace ALDELIX
{
    /// <summary>
    /// A dialog over everything else. Each of its answers closes it, then calls the action given
    /// for that answer.
    /// </summary>
    public class UIPopup : UIPanel
    {
        public UnityAction ConfirmAction { get; set; }
        public UnityAction RefuseAction { get; set; }
        public UnityAction CancelAction { get; set; }

        /// <summary>
        /// Runs once, when the popup is created.
        /// </summary>
        protected virtual void InitPopup()
        {
        }

        internal void Open()
        {
            InitPopup();
            PlayOpen(null);
        }

        public void OnConfirm()
        {
            Answer(ConfirmAction);
        }

        public void OnRefuse()
        {
            Answer(RefuseAction);
        }

        public void OnCancel()
        {
            Answer(CancelAction);
        }

        private void Answer(UnityAction action)
        {
            PlayClose(() => Destroy(gameObject));
            if (action != null)
            {
                action();
            }
        }
    }
}
