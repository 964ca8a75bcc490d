/*
 * Makes an Image blink after a delay, using a looping DOTween fade. StartAni hides the image and
 * arms a countdown that Update advances by scaled frame time. Once delaySeconds have passed, DoAni
 * shows the image at startAlpha and restarts the fade, which runs to endAlpha over duration and
 * back again indefinitely. StopAni pauses the tween and hides the image again, and the tween is
 * killed when the object is destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    /// <summary>
    /// 控制 in game PC 的闪烁回旋动画
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class IdleReminderImage : MonoBehaviour
    {
        /// <summary>
        /// These fields are not serialized, so their initializers are the values in use; Start arms
        /// the countdown only when autoStart is set.
        /// </summary>
        private bool autoStart = false;

        private float startAlpha = 0.3f;

        private float endAlpha = 1.0f;

        private float duration = 0.5f;

        private float delaySeconds = 5.0f;

        private Image _img;
        private Tween _flick;

        //当前已等待的时间
        private float _waitTimer;

        private bool _waitForStart;

        private void Awake()
        {
            _img = GetComponent<Image>();
            SetImageAlpha(0f);
            _img.enabled = false;
        }

        private void Start()
        {
            if (autoStart)
                StartAni();
        }

        private void OnDestroy()
        {
            if (_flick != null)
            {
                // Killing the tween stops DOTween from animating the Image after the object is
                // destroyed.
                _flick.Kill();
                _flick = null;
            }
        }

        private void Update()
        {
            if (_waitForStart)
            {
                // With delaySeconds at 5, the blink starts on the first frame after the
                // accumulated time reaches 5 s; a time scale of 0 holds it back.
                if (_waitTimer < delaySeconds)
                    _waitTimer += Time.deltaTime;
                else
                {
                    _waitForStart = false;
                    _waitTimer = 0f;
                    DoAni();
                }
            }
        }

        private void InitTween()
        {
            if (_flick == null)
            {
                // A loop count of -1 repeats without end, and Yoyo plays each pass forward and
                // then backward.
                _flick = _img.DOFade(endAlpha, duration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            }

            // DOTween plays new tweens automatically, so the tween is paused until DoAni restarts
            // it; it is built only once and then reused.
            _flick.Pause();
        }

        private void SetImageAlpha(float a)
        {
            var tmp = _img.color;
            tmp.a = a;
            _img.color = tmp;
        }

        private void DoAni()
        {
            _img.enabled = true;
            SetImageAlpha(startAlpha);

            //播放一个yoyo的setloops动画，当做正反正各持续duration时间
            _flick.Restart();
        }

        /// <summary>
        /// 启动开始倒计时
        /// </summary>
        public void StartAni()
        {
            SetImageAlpha(0f);
            InitTween();
            _waitForStart = true;
            _waitTimer = 0f;
        }

        public void StopAni()
        {
            // The null check lets StopAni run before StartAni has ever built the tween.
            if (_flick != null)
            {
                _flick.Pause();
            }
            _img.enabled = false;
            SetImageAlpha(0f);
            _waitForStart = false;
            _waitTimer = 0f;
        }
    }
}
