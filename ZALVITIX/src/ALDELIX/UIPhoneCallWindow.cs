/*
 * Runs a phone-call screen with three views: an incoming call, a typed dialog with a running call
 * timer, and a hung-up state. InitWindow finds the child widgets, wires the buttons and shows the
 * caller from the open argument. While the window is open or shown, it listens for phone-call
 * commands from EventDispatcher. Each dialog command fills in the portrait, name and typewriter
 * text and plays an optional voice clip. Every button press answers with the same
 * PhoneCall_UI_Continue event. Portraits come from Resources and fall back to an asset bundle
 * through AssetBundleTool.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Profiling;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace ALDELIX
{
    public class UIPhoneCallWindow : UIWindow
    {
        /// <summary>
        /// 视图类型
        /// </summary>
        private enum ViewType
        {
            /// <summary>
            /// 来电界面
            /// </summary>
            Incoming,
            /// <summary>
            /// 对话界面
            /// </summary>
            InDialog,
            /// <summary>
            /// 挂断界面
            /// </summary>
            Hungup,
        }

        #region UI引用
        /// <summary>
        /// 接听按钮
        /// </summary>
        private Button _answerBtn;
        /// <summary>
        /// 挂断按钮
        /// </summary>
        private Button _hungupBtn;
        
        /// <summary>
        /// 继续对话按钮
        /// </summary>
        private Button _dialogContinueBtn;
        /// <summary>
        /// 文本框界面，用于显示电话对话
        /// </summary>
        private GameObject _dialogGO;
        /// <summary>
        /// 对话头像
        /// </summary>
        private Image _dialogPortrait;
        /// <summary>
        /// 对话名字
        /// </summary>
        private Text _dialogName;
        /// <summary>
        /// 对话内容
        /// </summary>
        private Text _dialogContent;

        /// <summary>
        /// 来电头像
        /// </summary>
        private Image _incomingPortrait;
        /// <summary>
        /// 来电名字
        /// </summary>
        private Text _incomingName;

        /// <summary>
        /// 通话时长（在界面中显示）
        /// </summary>
        private Text _callDuration;
        #endregion

        /// <summary>
        /// 当前对话的头像路径
        /// </summary>
        private string _currDialogPortraitPath;

        /// <summary>
        /// 头像缓存
        /// </summary>
        private Dictionary<string, Sprite> _portraitCache;

        /// <summary>
        /// 文本动画
        /// </summary>
        private Tween _textAni;

        /// <summary>
        /// 文本显示速度
        /// </summary>
        [SerializeField]
        private int _textShowSpeed = 10;

        /// <summary>
        /// 最小点击间隔
        /// </summary>
        [SerializeField]
        private float _minClickInterval = 0.3f;

        /// <summary>
        /// 通话时长计数
        /// </summary>
        private int _callDurationSeconds;

        /// <summary>
        /// 接听音频源
        /// </summary>
        private AudioSource targetAudioSource;

        public UIPhoneCallWindow()
            : base()
        {

        }

        /// <summary>
        /// Reuses an AudioSource already on this object or adds one, so voice-over playback has a
        /// source.
        /// </summary>
        private void Awake()
        {
            if (targetAudioSource == null)
            {
                targetAudioSource = this.GetComponent<AudioSource>();
                if (targetAudioSource == null)
                {
                    targetAudioSource = this.gameObject.AddComponent<AudioSource>();
                }                
            }
        }

        /// <summary>
        /// Widgets are looked up by path relative to this window; the dialog name sits under the
        /// dialog portrait. They must be found before InitView runs, because InitView toggles them.
        /// The portrait cache is created first because hang-up clears it.
        /// </summary>
        protected override void InitWindow(object arg = null)
        {
            _portraitCache = new Dictionary<string, Sprite>();


            _answerBtn = this.GetComponentByPath<Button>("AnswerButton");
            _answerBtn.onClick.AddListener(OnAnswerBtnClick);

            _hungupBtn = this.GetComponentByPath<Button>("HangupButton");
            _hungupBtn.onClick.AddListener(OnHangupBtnClick);

            _dialogContinueBtn = this.GetComponentByPath<Button>("DialogContinueButton");
            _dialogContinueBtn.onClick.AddListener(OnDialogContinueBtnClick);

            _dialogGO = transform.Find("PhoneCallDialog").gameObject;
            _dialogPortrait = _dialogGO.GetComponentByPath<Image>("Portrait");
            _dialogName = _dialogPortrait.GetComponentByPath<Text>("Name");
            _dialogContent = _dialogGO.GetComponentByPath<Text>("ContentText");

            _incomingPortrait = this.GetComponentByPath<Image>("Info/Portrait");
            _incomingName = this.GetComponentByPath<Text>("Info/Name");
            _callDuration = this.GetComponentByPath<Text>("Info/CallDuration");
            _callDuration.text = string.Empty;


            // Listeners are added on open or show and removed on close or hide, so commands reach
            // this window only while it is visible.
            base.OnOpen.AddListener(RegisteEvent);
            base.OnShow.AddListener(RegisteEvent);
            base.OnClose.AddListener(UnregisteEvent);
            base.OnHide.AddListener(UnregisteEvent);

            InitView(ViewType.Incoming);

            // arg is cast with as, so a null or differently typed argument leaves the incoming
            // portrait and name as they are.
            InitIncomingCharacter(arg as PhoneCallIncomingData);
        }

        /// <summary>
        /// 初始化来电Character数据
        /// </summary>
        /// <param name="incoming"></param>
        private void InitIncomingCharacter(PhoneCallIncomingData incoming)
        {
            if (incoming == null)
                return;



            // An icon id of -1 skips the portrait but still sets the name. For id 12, the
            // Resources path "Icon/icon12" is tried first. If that fails, the bundle with the same
            // path is loaded and asset "icon12" is taken from it. The sprite is set inside the
            // callback, before the bundle's delayed unload.
            int iconId = CommonData.GetIconId(incoming.CharacterName);
            if (iconId != -1)
            {
                string path = "Icon/icon" + iconId;
                Sprite sp = Resources.Load<Sprite>(path);
                if (sp == null)
                    AssetBundleTool.Instance.LoadAssetBundle(this, path, (bundle) =>
                {
                    sp = bundle.LoadAsset<Sprite>("icon" + iconId);
                    this._incomingPortrait.sprite = sp;
                }, null, true);
                else
                    this._incomingPortrait.sprite = sp;

            }

            _incomingName.text = incoming.CharacterName;
        }

        /// <summary>
        /// 初始化界面(根据类型初始化界面显示类型)
        /// </summary>
        /// <param name="type"></param>
        private void InitView(ViewType type)
        {
            // Incoming shows only the answer button, InDialog shows the dialog panel and call
            // duration, and Hungup shows only the hang-up button. The continue button starts
            // hidden in every view.
            _answerBtn.gameObject.SetActive(type == ViewType.Incoming);
            _hungupBtn.gameObject.SetActive(type == ViewType.Hungup);
            _dialogGO.SetActive(type == ViewType.InDialog);
            _callDuration.gameObject.SetActive(type == ViewType.InDialog);
            _dialogContinueBtn.gameObject.SetActive(false);
        }

        #region 事件绑定
        private void RegisteEvent()
        {
            EventDispatcher.Instance.AddListener(EnumEventType.PhoneCall_Command_Incoming, OnCommandIncoming);
            EventDispatcher.Instance.AddListener(EnumEventType.PhoneCall_Command_Dialog, OnCommandDialog);
            EventDispatcher.Instance.AddListener(EnumEventType.PhoneCall_Command_Hungup, OnCommandHungup);
        }

        private void UnregisteEvent()
        {
            EventDispatcher.Instance.RemoveListener(EnumEventType.PhoneCall_Command_Incoming, OnCommandIncoming);
            EventDispatcher.Instance.RemoveListener(EnumEventType.PhoneCall_Command_Dialog, OnCommandDialog);
            EventDispatcher.Instance.RemoveListener(EnumEventType.PhoneCall_Command_Hungup, OnCommandHungup);
        }
        #endregion


        private void OnCommandIncoming(BaseEventArgs args)
        {

        }

        /// <summary>
        /// Caches each Resources.Load result per path, including a null result, so a missing sprite
        /// is looked up only once. A null or empty path returns null, and hang-up clears the cache.
        /// </summary>
        private Sprite GetPortraitFromCache(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (!_portraitCache.ContainsKey(path))
            {
                Sprite targetSprite = Resources.Load<Sprite>(path);
                _portraitCache[path] = targetSprite;
            }
            return _portraitCache[path];
        }

        private void OnCommandDialog(BaseEventArgs args)
        {
            //接听后做点击限制
            InitView(ViewType.InDialog);
            // A count of zero marks the first line of a call, so the timer starts once and keeps
            // running through later lines.
            if(_callDurationSeconds == 0)
            {
                StartCallDurationTimer();
            }
            // The continue button reappears after _minClickInterval seconds of unscaled time, so a
            // tap made just as a line arrives cannot skip it.
            DOVirtual.DelayedCall(_minClickInterval, () =>
            {
                _dialogContinueBtn.gameObject.SetActive(true);
            }, true);

            // args must be an EventArgsOne<PhoneCallDialogData>. Any other type makes eventArgs
            // null, and reading param1 then throws.
            var eventArgs = args as EventArgsOne<PhoneCallDialogData>;
            var dialog = eventArgs.param1;
            // Same portrait lookup as for the incoming caller, here filling the dialog portrait.
            int iconId = CommonData.GetIconId(dialog.CharacterName);
            if (iconId != -1)
            {
                string path = "Icon/icon" + iconId;
                Sprite sp = Resources.Load<Sprite>(path);
                if (sp == null)
                    AssetBundleTool.Instance.LoadAssetBundle(this, path, (bundle) =>
                {
                    sp = bundle.LoadAsset<Sprite>("icon" + iconId);
                    this._dialogPortrait.sprite = sp;
                }, null, true);
                else
                    this._dialogPortrait.sprite = sp;
            }
            _dialogName.text = dialog.CharacterName;
            _dialogContent.text = string.Empty;

            // Typing time is the character count divided by _textShowSpeed, so a 25-character line
            // at speed 10 takes 2.5 seconds.
            float totalTimes = (float)(dialog.Content.Length * 1.0f / _textShowSpeed);
            _textAni =_dialogContent.DOText(dialog.Content, totalTimes);

            // Any voice still playing is stopped first. The clip plays at the player's sound
            // volume only up to chapter OpenCVChapterId, or when dubPayed is set. Otherwise it
            // plays at volume 0.
            if (targetAudioSource != null)
            {
                if (targetAudioSource.isPlaying)
                {
                    targetAudioSource.Stop();
                }
                if (dialog.VoiceOverClip != null)
                {                    
                    float _Volume = 0;
                    if (CommonData.chaperId <= CommonData.OpenCVChapterId
                        || PlayerInfoController.Instance.GetPlayerInfo().dubPayed)
                    {
                        _Volume = PlayerInfoController.Instance.GetSoundVolume();
                    }
                    targetAudioSource.PlayOneShot(dialog.VoiceOverClip, _Volume);                    
                }
            }            
        }

        private void OnCommandHungup(BaseEventArgs args)
        {
            InitView(ViewType.Hungup);
            // The string must match UpdateCallDuration, the method name given to InvokeRepeating.
            // The portrait cache is emptied as the call ends.
            CancelInvoke("UpdateCallDuration");
            _portraitCache.Clear();
        }

        /// <summary>
        /// The answer and hang-up buttons raise the same PhoneCall_UI_Continue event; what follows
        /// is left to that event's listener.
        /// </summary>
        private void OnAnswerBtnClick()
        {
            EventDispatcher.Instance.TriggerEvent(new BaseEventArgs(EnumEventType.PhoneCall_UI_Continue));
        }

        private void OnHangupBtnClick()
        {
            EventDispatcher.Instance.TriggerEvent(new BaseEventArgs(EnumEventType.PhoneCall_UI_Continue));
        }

        /// <summary>
        /// Taps are ignored while the dialog panel is hidden. While a line is still typing, a tap
        /// completes it, because Kill(true) jumps the tween to its end. A tap on a finished line
        /// stops the voice and asks for the next step.
        /// </summary>
        private void OnDialogContinueBtnClick()
        {
            if (!_dialogGO.activeSelf)
                return;

            if ((_textAni == null || !_textAni.IsPlaying()))
            {
                if(targetAudioSource != null && targetAudioSource.isPlaying)
                {
                    targetAudioSource.Stop();
                }
                EventDispatcher.Instance.TriggerEvent(new BaseEventArgs(EnumEventType.PhoneCall_UI_Continue));
            }
            else
            {
                _textAni.Kill(true);
            }
        }

        /// <summary>
        /// 开始通话时长计时
        /// </summary>
        private void StartCallDurationTimer()
        {
            // The timer uses zero delay and a one-second repeat, so the first tick shows 00:00 and
            // each later tick adds a second.
            _callDurationSeconds = 0;
            this.InvokeRepeating("UpdateCallDuration", 0, 1);
        }

        /// <summary>
        /// 定时刷新通话时长（1秒调用一次）
        /// </summary>
        private void UpdateCallDuration()
        {
            // Formatting happens before the increment. 75 seconds shows "01:15". D2 is only a
            // minimum width, so 6000 seconds shows "100:00".
            string time = String.Format("{0:D2}:{1:D2}", _callDurationSeconds / 60, _callDurationSeconds % 60);
            _callDurationSeconds++;
            _callDuration.text = time;
        }
    }
}
