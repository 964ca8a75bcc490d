/*
 * Shows a tap-to-continue reminder after the player has been idle for a set time, unless something
 * blocks it. StartIdleTimer restarts a coroutine that waits _waitTime in real time. If no blockers
 * are registered at that moment, it fades the reminder's CanvasGroup in and plays its looping
 * timeline. Hide stops the timeline and fades out, while Reset stops the pending timer and clears
 * the alpha at once. Awake must run first: it creates the blocker set, sets the label and picks
 * the phone icon by platform.
 */
using ZALVITIX.GraphicNovel.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using TMPro;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class IdleReminderUIController : MonoBehaviour
    {
        [SerializeField]
        private Image _phoneImage = null;

        [SerializeField, Header("Tap to Continue Reminder")]
        private float _waitTime = 7f;

        [SerializeField]
        private string _reminderLabel = "Tippen zum Fortsetzen";

        [SerializeField]
        private float _fadeDuration = 200;

        [SerializeField]
        private CanvasGroup _reminderCanvasGroup = null;

        [SerializeField]
        private PlayableDirector _reminderLoopDirector = null;

        [SerializeField]
        private TMP_Text _tapToContinueLabel = null;

        [SerializeField, Header("Sprites")]
        private Sprite _phoneIconAndroid = null;
        
        [SerializeField]
        private Sprite _phoneIconIos = null;

        private Coroutine _idleReminderCoroutine;
        private Coroutine _idleReminderTransition;
        /// <summary>
        /// Holds each object that currently blocks the reminder; because it is a HashSet, blocking
        /// twice with the same sender needs only one Unblock.
        /// </summary>
        private HashSet<object> _currentBlockers;

        /// <summary>
        /// Hide the in game notification
        /// </summary>
        public void Hide()
        {  
            // The director and its asset are optional, and both must be present before the
            // director is stopped or played.
            if (_reminderLoopDirector != null && _reminderLoopDirector.playableAsset != null)
            { 
                _reminderLoopDirector.Stop();              
            }

            FadeTransitionReminder(0f);
        }

        /// <summary>
        /// Reset state
        /// </summary>
        public void Reset()
        {
            StopIdleTimer();
            // Sets the alpha directly instead of fading, so the reminder vanishes immediately.
            _reminderCanvasGroup.alpha = 0f;
        }

        /// <summary>
        /// Block idle animation
        /// </summary>
        /// <param name="sender"></param>
        public void Block(object sender)
        {
            _currentBlockers.Add(sender);
        }

        /// <summary>
        /// Unblock idle animation
        /// </summary>
        /// <param name="sender"></param>
        public void Unblock(object sender)
        {
            _currentBlockers.Remove(sender);
        }

        /// <summary>
        /// Start timer
        /// </summary>
        public void StartIdleTimer()
        {
            if (_idleReminderCoroutine != null)
            {
                // Restarting means each call counts the full wait from now, so calling this on
                // each player input keeps the reminder away while the player is active.
                StopCoroutine(_idleReminderCoroutine);
            }

            _idleReminderCoroutine = StartCoroutine(WaitAndShowIdleReminderAsync());
        }

        private void Awake()
        {
            _currentBlockers = new HashSet<object>();
            _reminderCanvasGroup.alpha = 0f;
            _tapToContinueLabel.text = _reminderLabel;
            // Only the iOS player gets the iOS icon; every other platform, the editor included,
            // gets the Android one.
            if(Application.platform == RuntimePlatform.IPhonePlayer) //判断是否为IOS系统
            {
                _phoneImage.sprite = _phoneIconIos;
            }
            else
            {
                _phoneImage.sprite = _phoneIconAndroid;
            }
        }

        /// <summary>
        /// Show animation
        /// </summary>
        private void Show()
        {
            FadeTransitionReminder(1f);

            if (_reminderLoopDirector != null && _reminderLoopDirector.playableAsset != null)
            {
                _reminderLoopDirector.Play();
            }
        }

        /// <summary>
        /// Stop Timer
        /// </summary>
        private void StopIdleTimer()
        {
            if (_idleReminderCoroutine != null)
            {
                StopCoroutine(_idleReminderCoroutine);
            }
        }

        /// <summary>
        /// Update animation alpha
        /// </summary>
        /// <param name="alpha"></param>
        private void FadeTransitionReminder(float alpha)
        {
            if (_idleReminderTransition != null)
            {
                // Stopping the previous fade keeps a fade-in and a fade-out from running on the
                // same CanvasGroup at once.
                StopCoroutine(_idleReminderTransition);
            }

            _idleReminderTransition = StartCoroutine(AnimationCoroutines.FadeCanvasGroupAlpha(_reminderCanvasGroup, alpha, _fadeDuration));
        }

        /// <summary>
        /// Execute after countdown is over
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitAndShowIdleReminderAsync()
        {
            // A realtime wait ignores Time.timeScale, so the reminder can still appear while
            // scaled time is stopped.
            yield return new WaitForSecondsRealtime(_waitTime);

            // Blockers are checked only once, when the wait ends: adding a blocker later does not
            // hide a shown reminder, and removing the last blocker does not start a new wait.
            if (_currentBlockers.Count == 0)
            {
                Show();
            }
        }
    }
}
