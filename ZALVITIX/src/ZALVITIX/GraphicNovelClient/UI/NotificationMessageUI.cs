/*
 * Shows a notification with a headline and message. It starts invisible, then fades in and out
 * through timeline directors when they have assets, or otherwise by setting the canvas group alpha
 * directly. Create instantiates the prefab under a parent, and Show and Hide track whether it is
 * showing so the out timeline plays only once per Show.
 */
using ZALVITIX.GraphicNovel.UI;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class NotificationMessageUI : ThemeUiElement, INotificationMessageUI
    {
        [SerializeField]
        [HeaderAttribute("Notification Message UI")]
        CanvasGroup _canvasGroup;
        [SerializeField]
        Text _headlineLabel;
        [SerializeField]
        Text _messageLabel;

        [SerializeField]
        [HeaderAttribute("Playables")]
        PlayableDirector _transitionInDirector;
        [SerializeField]
        PlayableDirector _transitionOutDirector;

        bool _isShowing;

        void Awake()
        {
            _canvasGroup.alpha = 0f;
        }

        public static INotificationMessageUI Create(NotificationMessageUI prefab, Transform parent)
        {
            var instance = Instantiate(prefab);
            // Passing false keeps the prefab's local position, scale and anchors under the new
            // parent.
            instance.transform.SetParent(parent, false);

            return instance;
        }

        public void Show(string titleText, string messageText)
        {
            _headlineLabel.text = titleText;
            _messageLabel.text = messageText;
            
            if (_transitionInDirector != null && _transitionInDirector.playableAsset != null)
            {
                _transitionInDirector.Play();
            }
            else
            {
                _canvasGroup.alpha = 1f;
            }

            _isShowing = true;
        }

        public void Hide()
        {
            if (_transitionOutDirector != null && _transitionOutDirector.playableAsset != null)
            {
                // Without the showing flag, a second Hide would replay the out transition on a
                // view that is already hidden.
                if (_isShowing)
                {
                    _transitionOutDirector.Play();
                }
            }
            else
            {
                _canvasGroup.alpha = 0f;
            }

            _isShowing = false;
        }

        public void Reset()
        {
            // Hides instantly, without the out timeline, and leaves _isShowing unchanged.
            _canvasGroup.alpha = 0f;
        }
    }
}
