using System.Collections;
using ZALVITIX.GraphicNovel.UI;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class NotificationMessageUIController : MonoBehaviour
    {
        #region Constants

        private const string _defaultTitle = "";

        #endregion

        #region Inspector fields

        /// <summary>
        /// Target parent transfrom for dynamically cloned UI's
        /// </summary>
        [SerializeField]
        private RectTransform _parentNotificationMessage;

        #endregion

        #region Private fields

        /// <summary>
        /// Prefab instance for NotificationMessageUI
        /// </summary>
        private NotificationMessageUI _prefabNotificationMessage;

        /// <summary>
        /// Instance of dynamically created NotificationMessageUI
        /// </summary>
        private INotificationMessageUI _notificationMessageUI;

        /// <summary>
        /// How long message will stay on screen
        /// </summary>
        private const float _notificationMessageDuration = 5f;

        /// <summary>
        /// Timer coroutine that hides notification if it stays too long on screen
        /// </summary>
        private Coroutine _hideCoroutine;

        #endregion

        #region Unity methods

        private void Awake()
        {
            _prefabNotificationMessage = PrefabManager.GetPrefab<NotificationMessageUI>("MessageNotification");
            _notificationMessageUI = NotificationMessageUI.Create(_prefabNotificationMessage, _parentNotificationMessage);
        }

        #endregion

        #region Message protocol

        /// <summary>
        /// Shows notification message panel on the screen ( different style )
        /// </summary>
        public void ShowNotificationMessage(string text, string title)
        {
            // A new notification cancels the previous hide timer, so each notification gets the
            // full duration from when it is shown.
            if (_hideCoroutine  != null)
            {
                StopCoroutine(_hideCoroutine);
            }

            // A null title becomes an empty string before reaching the UI.
            var overwrittenTitle = !string.IsNullOrEmpty(title) ? title : string.Empty;

            _notificationMessageUI.Show(overwrittenTitle, text);

            // Start timer to hide notification
            _hideCoroutine = StartCoroutine(WaitAndHideMessageAsync(_notificationMessageDuration));
        }

        /// <summary>
        /// Hides notification message 
        /// </summary>
        public void Hide()
        {
            // Guarded because Hide may be called before Awake has created the instance.
            if (_notificationMessageUI != null)
            {
                _notificationMessageUI.Hide();
            }
        }

        /// <summary>
        /// Hides notification message without transiotion
        /// </summary>
        public void Reset()
        {
            // Not null-guarded, so this must only be called after Awake.
            _notificationMessageUI.Reset();
        }

        #endregion

        #region Privates

        /// <summary>
        /// Hide messag after timer expires
        /// </summary>
        private IEnumerator WaitAndHideMessageAsync(float duration)
        {
            yield return new WaitForSeconds(duration);

            // Runs even if Hide was already called, hiding an already hidden notification again.
            _notificationMessageUI.Hide();
        }

        #endregion
    }
}
