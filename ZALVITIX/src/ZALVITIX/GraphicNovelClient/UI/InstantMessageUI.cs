/*
 * Runs a chat-style message screen in which message view prefabs are added under dialog groups in
 * a scrolling list that then scrolls to the newest entry. Consecutive messages from the same
 * speaker share a group, and a group becomes narration-styled when a narrative message lands in
 * it. Enable and Disable show or hide the canvas group, with optional timeline transitions, and
 * Disable also destroys every message and resets the current group. Short taps on the scroll view,
 * but not drags, invoke the callback set by SetOnScrollViewClickEvent, and a blinking next-tip
 * image runs while the screen is shown.
 */
using System;
using ZALVITIX.Core.Messages;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.Messages;
using ZALVITIX.GraphicNovel.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;
using ZALVITIX.Core.UI;
using System.Collections;
using DG.Tweening;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class InstantMessageUI : ThemeUiElement
    {
        private event Action OnScrollViewClick;

        [SerializeField, HeaderAttribute("Canvas Group")]
        private CanvasGroup _canvasGroup;
        
        [SerializeField, HeaderAttribute("Animation")]
        private PlayableDirector _transitionInDirector;
        [SerializeField]
        private PlayableDirector _redrawDirector;
        [SerializeField]
        private PlayableDirector _transitionOutDirector;

        [SerializeField, HeaderAttribute("Item Prefabs")]
        IMDialogGroupUI _prefabDialogGroupLeft;
        [SerializeField]
        IMDialogGroupUI _prefabDialogGroupRight;
        [SerializeField]
        IMTextMessageUI _prefabTextMessage;
        [SerializeField]
        IMImageMessageUI _prefabImageMessage;
        [SerializeField]
        IMNarrativeMessageUI _prefabNarrativeMessage;
        
        [SerializeField,HeaderAttribute("Elements")]
        private Image _bgImg;
        [SerializeField]
        RectTransform _contentRoot;
        [SerializeField]
        ScrollRect _scrollRect;
        [SerializeField]
        Image _nextTipImg;
        private Tween _nextTipTween;

        bool _isPlayingAnimation;
        
        public GameObject GameObject => gameObject;
        public RectTransform RectTransform => transform as RectTransform;
        public RectTransform ContentRoot => _contentRoot;

        /// <summary>
        /// The group that new messages are appended to. When it is null, the next message opens a
        /// fresh group.
        /// </summary>
        IMDialogGroupUI _currGroup;
        bool _bFirstMessageInGroup;
        bool _currGroupIsNarration;

        public void Enable()
        {
            // Showing only while input is off keeps repeated Enable calls from replaying the
            // transition.
            if (!_canvasGroup.interactable)
            {
                Show();
                _canvasGroup.interactable = true;
                _canvasGroup.blocksRaycasts = true;
            }
        }

        public void Disable()
        {
            Hide();
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            // Messages are destroyed in this same call, even while the out transition may still be
            // playing.
            DeleteAllTheMessages();
        }

        public void SetBG(Sprite s)
        {
            if (s != null)
            {
                _bgImg.sprite = s;
                _bgImg.color = Color.white;
            }
        }

        public void AddTextMessage(MessengerDialogueMessage message)
        {
            var obj = AddMessageUI(_prefabTextMessage.gameObject, message);
            IMTextMessageUI ui = obj as IMTextMessageUI;
            ScrollToBottom();
        }

        public void AddImageMessage(MessengerImageMessage message)
        {
            AddMessageUI(_prefabImageMessage.gameObject, message);
            ScrollToBottom();
        }
        
        public void AddNarrativeMessage(MessengerNarrativeMessage message)
        {
            AddMessageUI(_prefabNarrativeMessage.gameObject, message);
            ScrollToBottom();
        }

        public void SetOnScrollViewClickEvent(Action action)
        {
            // Clearing before adding makes this a replacement, not an append.
            OnScrollViewClick = null;
            OnScrollViewClick += action;
        }
        
        IMBaseMessageUI AddMessageUI(GameObject prefab, IIMMessageInterface message)
        {
            // A new group starts whenever the speaker's name changes or a non-narrative message
            // follows narration, so two speakers with the same name share a group.
            if (_currGroup == null || _currGroup.Character?.Name != message.Character?.Name
                || (_currGroupIsNarration && !(message is MessengerNarrativeMessage)))
            {
                // For example, speaker A sends two lines, which share one group. A narration with
                // no character then opens a new group that inherits A and becomes
                // narration-styled. A's next line opens a third group because the narration flag
                // is set.
                CreateDialogGroup(message.Character);
                // A fresh group starts as a normal speaker group, and the arrow appears only for
                // dialogue messages, not for images or narration.
                _currGroupIsNarration = false;
                _currGroup.ShowArrow(message is MessengerDialogueMessage);
            }

            // Narration restyles the whole current group: its children get controlled width, the
            // portrait hides, and padding becomes 40 left and right and 20 top and bottom. The
            // flag then forces the next non-narrative message into a new group.
            if (message is MessengerNarrativeMessage)
            {
                _currGroup.SetGroupChildControlWidth(true);
                _currGroup.ShowPortrait(false);
                _currGroup.SetGroupPadding(new RectOffset(40,40,20,20));
                _currGroupIsNarration = true;
            }

            // The view is parented under the group so the group's layout places it. The message is
            // passed on as BaseMessage, and each view casts it back to its own type.
            var msg = GameObject.Instantiate(prefab, _currGroup.RectTransform).GetComponent<IMBaseMessageUI>();
            msg.Init(message as BaseMessage);
            return msg;
        }
        void ScrollToBottom()
        {
            StartCoroutine(DoScrollToBottom());
        }
        
        IEnumerator DoScrollToBottom()
        {
            // The first frame lets newly instantiated views run Start before the group layout is
            // rebuilt. The second lets the scroll content take the new size before position 0, the
            // bottom, is set.
            yield return null;

            if (_currGroup != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(_currGroup.RectTransform);
            }
            yield return null;
            _scrollRect.verticalNormalizedPosition = 0f;
        }

        private void CreateDialogGroup(IGraphicNovelCharacter character)
        {
            GameObject prefab = null;

            // A player speaker goes on the right, and everyone else, including a null character,
            // goes on the left.
            if (character != null && character.IsPlayer)
            {
                prefab = _prefabDialogGroupRight.gameObject;
            }
            else
            {
                prefab = _prefabDialogGroupLeft.gameObject;
            }


            // With no character given, the new group reuses the previous group's character. If
            // both are null, Init logs an error and Character stays null.
            IGraphicNovelCharacter c = _currGroup != null ? _currGroup.Character : null;
            if (character != null)
            {
                c = character;
            }

            _currGroup = GameObject.Instantiate(
                prefab, ContentRoot).GetComponent<IMDialogGroupUI>();
            _currGroup.Init(c);
        }

        private void DeleteAllTheMessages()
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed while the
            // loop indexes the children.
            for (int i = 0; i < _contentRoot.childCount; i++)
            {
                GameObject.Destroy(_contentRoot.GetChild(i).gameObject);
            }
            _currGroup = null;
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        private void Show()
        {
            // A director counts only if it has a playable asset. Otherwise alpha jumps straight to
            // 1.
            if (_transitionInDirector != null && _transitionInDirector.playableAsset != null)
            {
                ShowAnimated();
            }
            else
            {
                ShowImmediate();
            }
            StartNextTipAni();
        }

        private void ShowAnimated()
        {
            _transitionInDirector.Play();
            _isPlayingAnimation = true;
        }

        private void ShowImmediate()
        {
            _canvasGroup.alpha = 1f;
        }

        private void Hide()
        {
            if (_transitionOutDirector != null && _transitionOutDirector.playableAsset != null)
            {
                _transitionOutDirector.Play();
                _isPlayingAnimation = true;

                // The flag clears once the out timeline's full duration has passed, in scaled
                // time.
                WaitAsync((float)_transitionOutDirector.duration, () =>
                {
                    _isPlayingAnimation = false;
                });
            }
            else
            {
                _canvasGroup.alpha = 0f;
            }
            StopNextTipAni();
        }
        
        void SetImageAlpha(Image img, float a)
        {
            var c = img.color;
            c.a = a;
            img.color = c;
        }

        private void StartNextTipAni()
        {
            if (_nextTipImg != null)
            {
                SetImageAlpha(_nextTipImg,1f);
                if (_nextTipTween == null)
                {
                    // Fades between full alpha and 0.3, taking half a second each way, and loops
                    // back and forth until StopNextTipAni kills it.
                    _nextTipTween = _nextTipImg.DOFade(0.3f, .5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
                }
                else
                {
                    // Reached only when the tween is still alive from an earlier start, because
                    // StopNextTipAni sets it to null.
                    _nextTipTween.Restart();
                }
            }
        }

        private void StopNextTipAni()
        {
            if (_nextTipTween != null)
            {
                _nextTipTween.Kill();
                _nextTipTween = null;
            }
        }


        public void SetParentTransform(Transform parent)
        {
            transform.SetParent(parent, false);
        }
        
        
        private void Awake()
        {
            // Requires an OnClickEvent component on the scroll rect's object, and its clicks are
            // filtered by OnClickScrollView.
            _scrollRect.GetComponent<OnClickEvent>().OnClick.AddListener(OnClickScrollView);
            
            UiUtils.DisableCanvasGroup(_canvasGroup);
        }

        private void WaitAsync(float duration, Action onFinish)
        {
            StartCoroutine(WaitForSeconds(duration, onFinish));
        }

        private IEnumerator WaitForSeconds(float duration, Action onFinish)
        {
            yield return new WaitForSeconds(duration);
            onFinish();
        }
        
        void OnClickScrollView(PointerEventData eventData)
        {
            Vector2 d = eventData.position - eventData.pressPosition;
            float fDist = d.magnitude;
            // A press that moved less than 10 pixels counts as a tap. Pressing at (100, 200) and
            // releasing at (106, 208) covers exactly 10, so that one is ignored as a drag.
            if (fDist < 10.0f)
            {
                if (OnScrollViewClick != null)
                {
                    OnScrollViewClick();
                }
            }
        }
    }
}
