/*
 * Drives the app bar's currency display: a clamped amount label, a change label played through a
 * PlayableDirector, a countdown for currency generation, and a fade in or out of the whole
 * content. Each kind of coroutine keeps its own handle, and starting a new one of that kind stops
 * the previous one. _currentAmount is the value the label shows: SetCurrencyValue sets it at once,
 * while AnimateCurrency sets it only when its animation finishes. Both then recheck the timer
 * against CurrencySoftCap, and shop button clicks are passed on through ShopButtonClicked.
 */
using System;
using System.Collections;
using ZALVITIX.Core.UI;
using ZALVITIX.Mobile.Networking;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

using ZALVITIX.GraphicNovel.Utils;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class AppBarCurrencyUI : MonoBehaviour
    {
        //Unity Serialize Fields
        //================================================
        [SerializeField]
        private CanvasGroup _contentCanvasGroup = null;
        [SerializeField]
        private Button _shopButton = null;
        [SerializeField]
        private TMP_Text _amountLabel = null;

        [SerializeField]
        private CanvasGroup _timerCanvasGroup = null;
        [SerializeField]
        private TMP_Text _timerLabel = null;

        [SerializeField]
        private TMP_Text _changeLabel = null;

        [SerializeField]
        [Header("Animation Settings")]
        private PlayableDirector _director = null;
        /// <summary>
        /// ChangeCurrency treats this as milliseconds: the default 100 becomes a 0.1 second wait
        /// before the change plays.
        /// </summary>
        [SerializeField]
        private float _fadeInDuration = 100f;
        [SerializeField]
        private float _fadeOutDuration = 300f;

        [SerializeField]
        private bool _showTimer = default(bool);

        //Backing Fields
        //================================================
        private Coroutine _currencyGenerationTimerCoroutine;
        private Coroutine _currencyAnimationCoroutine;
        private Coroutine _fadeTransitionCoroutine;
        private bool _isPlayingCurrencyAnimation;
        private int _currentAmount;   //many methos must check that this backing field is set to the correct number before changing it.

        //Properties
        //================================================
        public int CurrencySoftCap { get; set; }
        /// <summary>
        /// True from the start of AnimateCurrency's animation until its finish callback runs.
        /// </summary>
        public bool IsAnimating
        {
            get
            {
                return _isPlayingCurrencyAnimation;
            }
        }

        //Public Methods
        //================================================
        public void Show()
        {
            // Show and Hide share one handle, so a fade still running in the other direction is
            // stopped before this one starts.
            if (_fadeTransitionCoroutine != null)
            {
                StopCoroutine(_fadeTransitionCoroutine);
            }

            // The object is turned on before the fade begins, because Hide leaves it inactive.
            _contentCanvasGroup.gameObject.SetActive(true);
            _fadeTransitionCoroutine = StartCoroutine(
                FadeCurrencyCanvasGroup(_contentCanvasGroup, 1.0f, _fadeInDuration, () => UiUtils.EnableCanvasGroup(_contentCanvasGroup)));
        }

        public void Hide()
        {
            if (_fadeTransitionCoroutine != null)
            {
                StopCoroutine(_fadeTransitionCoroutine);
            }

            _fadeTransitionCoroutine = StartCoroutine(
                FadeCurrencyCanvasGroup(_contentCanvasGroup, 0.0f, _fadeOutDuration, () =>
                {
                    UiUtils.DisableCanvasGroup(_contentCanvasGroup);
                    // Deactivation waits for the fade to end, so the content visibly fades out
                    // first.
                    _contentCanvasGroup.gameObject.SetActive(false);
                }));
        }

        public void SetCurrencyValue(int value)
        {
            _currentAmount = value;
            // Only the label is clamped: a value of 12000 shows 9999 and -5 shows 0, while
            // _currentAmount keeps the raw number.
            _amountLabel.text = Mathf.Clamp(value, 0, 9999).ToString();
            CheckTimerStatus();
        }

        public void AnimateCurrency(int value, Action onFinish)
        {
            // Equal values skip the animation and call onFinish at once.
            if (_currentAmount == value)
            {
                onFinish?.Invoke();
                return;
            }

            if (_currencyAnimationCoroutine != null)
            {
                // An interrupted animation never runs its finish callback, so _currentAmount still
                // holds the last finished value and the new change is measured from it.
                StopCoroutine(_currencyAnimationCoroutine);
            }
            _isPlayingCurrencyAnimation = true;
            _currencyAnimationCoroutine = StartCoroutine(ChangeCurrency(_currentAmount, value, _director, _changeLabel, () =>
            {
                _currentAmount = value;
                _amountLabel.text = Mathf.Clamp(_currentAmount, 0, 9999).ToString();
                _isPlayingCurrencyAnimation = false;
                CheckTimerStatus();
                onFinish?.Invoke();
            }));
        }

        public void SetCurrencyGenerationTime(int seconds)
        {
            if (!_showTimer)
            {
                Debug.LogWarning("Currency timer UI is disabled for " + gameObject.name);
                return;
            }

            if (_currencyGenerationTimerCoroutine != null)
            {
                StopCoroutine(_currencyGenerationTimerCoroutine);
            }
            _currencyGenerationTimerCoroutine = StartCoroutine(RunCurrencyGenerationTimer(seconds));
        }

        // MonoBehaviour Callbacks
        //================================================
        private void Awake()
        {
            _shopButton.onClick.AddListener(OnShopButtonClicked);
        }

        //Private Methods
        //================================================
        private IEnumerator ChangeCurrency(int currentValue, int newValue, PlayableDirector director, TMP_Text changedValuelabel, Action onFinish)
        {
            yield return new WaitForSeconds(_fadeInDuration / 1000f);
            // Without a director or playable asset, the change text is never shown and onFinish
            // follows right after the initial wait.
            if (director != null && director.playableAsset != null)
            {
                int changeValue = newValue - currentValue;
                // Example: going from 50 to 80 shows "+30", and from 80 to 50 shows "-30".
                changedValuelabel.text = changeValue >= 0 ? "+" + changeValue : "-" + Mathf.Abs(changeValue);
                director.Play();
                yield return new WaitForSeconds((float)director.duration);
            }

            changedValuelabel.text = string.Empty;
            onFinish?.Invoke();
        }

        private IEnumerator RunCurrencyGenerationTimer(int seconds)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
            _timerCanvasGroup.alpha = 1.0f;
            // The custom format shows only the hours part of the span, so 3725 seconds shows
            // 01:02:05, and whole days are dropped, so 90000 seconds shows 01:00:00.
            _timerLabel.text = timeSpan.ToString(@"hh\:mm\:ss");
            while (timeSpan.TotalSeconds > 0)
            {
                yield return new WaitForSeconds(1f);
                timeSpan = timeSpan.Subtract(TimeSpan.FromSeconds(1f));
                _timerCanvasGroup.alpha = 1.0f;
                _timerLabel.text = timeSpan.ToString(@"hh\:mm\:ss");
            }

            _timerCanvasGroup.alpha = 0.0f;
            // The handle is cleared so later calls see no running timer.
            if (_currencyGenerationTimerCoroutine != null)
            {
                StopCoroutine(_currencyGenerationTimerCoroutine);
                _currencyGenerationTimerCoroutine = null;
            }
        }

        private void CheckTimerStatus()
        {
            // Example: with CurrencySoftCap at 5, an amount of 4 shows the timer when _showTimer
            // is on, while 5 or more hides it and stops any running countdown.
            _timerCanvasGroup.alpha = _showTimer && _currentAmount < CurrencySoftCap ? 1.0f : 0.0f;

            if (_currentAmount >= CurrencySoftCap && _currencyGenerationTimerCoroutine != null)
            {
                StopCoroutine(_currencyGenerationTimerCoroutine);
            }
        }

        private IEnumerator FadeCurrencyCanvasGroup(CanvasGroup canvasGroup, float targetAlpha, float duration, Action onFinish)
        {
            yield return new WaitForEndOfFrame();

            var fadeTask = AnimationCoroutines.FadeCanvasGroupAlpha(canvasGroup, targetAlpha, duration, 50.0f, onFinish);
            // The inner fade is stepped here, passing on each yield, so stopping this coroutine
            // through _fadeTransitionCoroutine also stops the fade.
            while (fadeTask.MoveNext())
            {
                yield return fadeTask.Current;
            }
        }

        //Event Handlers
        //================================================
        private void OnShopButtonClicked()
        {
            ShopButtonClicked?.Invoke();
        }

        // C# Events
        //================================================
        public event Action ShopButtonClicked;
    }
} //namespace ZALVITIX.GraphicNovelClient.UI
