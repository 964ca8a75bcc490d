/*
 * Holds the auto-play and fast-forward state for the story and applies it through Unity's global
 * Time.timeScale. TurnOn raises the time scale to the stored speed multiplier, or to the maximum
 * when fast-forwarding. TurnOff resets it to 1 and notifies listeners. CheckAndTurnOff is called
 * with a command and switches auto-play off when that command's exact type is in the stop list, so
 * playback halts at choices, chapter ends and phone or chat interactions.
 */
using UnityEngine;
using Fungus;
using System;

namespace ALDELIX
{
    public sealed class AutoPlayManager : COMSingleton<AutoPlayManager>
    {
        private bool isOn = false;
        private bool isFastForward = false;

        public const float NORMAL_SPEED_MULTIPLIER = 1.0f;
        public const float MAX_SPEED_MULTIPLIER = 50.0f;

        private const string KEY_SPEED_MULTIPLIER = "SpeedMultiplier";

        /// <summary>
        /// 当UI上的自动播放按钮变成关闭的时候触发这个事件
        /// </summary>
        public event Action EventAutoPlayTurnOff;

        public bool IsOn
        {
            get
            {
                return isOn;
            }
        }

        public bool IsFastForward
        {
            get
            {
                // Fast-forward is reported only while auto-play is on.
                return isOn && isFastForward;
            }
        }

        /// <summary>
        /// Types are compared for exact equality, so subclasses of these commands do not stop
        /// auto-play.
        /// </summary>
        Type[] commandsToStop = new Type[]
        {
            typeof(Menu),               //选择菜单
            typeof(ChapterEnd),         //章节结束
            typeof(MailReceiveCallMethod),  //邮件的选择弹窗
            typeof(MailSendCallMethod), //邮件的选择弹窗
            typeof(PhoneCallDialogCommand), //通话的选择弹窗
            typeof(PhoneCallHungupCommand), //挂断电话
            typeof(PhoneCallIncomingCommand),   //拨打电话
            typeof(PhoneCallMenuDialog),    //接电话的选择弹窗
            typeof(WechatIncoming), //拨打微信语音的操作
            typeof(WechatMessage),  //微信信息发送
            typeof(WechatOption),   //微信选择列表
            typeof(WechatQuit), //退出微信界面
        };

        /// <summary>
        /// 自动播放速度倍率
        /// </summary>
        public float SpeedMultiplier
        {
            // Values are clamped to the range 1 to 50 before they are stored in PlayerPrefs, so
            // 0.5 is stored as 1 and 80 is stored as 50.
            set
            {
                float m = value;
                if (m < NORMAL_SPEED_MULTIPLIER)
                {
                    m = NORMAL_SPEED_MULTIPLIER;
                }
                else if(m > MAX_SPEED_MULTIPLIER)
                {
                    m = MAX_SPEED_MULTIPLIER;
                }
                PlayerPrefs.SetFloat(KEY_SPEED_MULTIPLIER, m);
            }
            get
            {
                // Returns 1 when no value has been stored yet.
                return PlayerPrefs.GetFloat(KEY_SPEED_MULTIPLIER, NORMAL_SPEED_MULTIPLIER);
            }
        }

        /// <summary>
        /// 打开自动播放
        /// </summary>
        public void TurnOn(bool isFastForward = false)
        {
            Debug.Log("AutoPlay: TurnOn");
            isOn = true;
            // Time.timeScale scales every time-based wait in the game, not just the dialogue.
            Time.timeScale = SpeedMultiplier;
            this.isFastForward = isFastForward;
            if (this.isFastForward)     //启用快进的时候就不需要管原来设定的播放速度了
            {
                Time.timeScale = MAX_SPEED_MULTIPLIER;
            }
        }

        /// <summary>
        /// 关闭自动播放
        /// </summary>
        public void TurnOff()
        {
            Debug.Log("AutoPlay: TurnOff");
            isOn = false;
            isFastForward = false;
            Time.timeScale = NORMAL_SPEED_MULTIPLIER;
            if (EventAutoPlayTurnOff != null)
            {
                EventAutoPlayTurnOff();
            }
        }

        /// <summary>
        /// 自动播放状态为开启的时候，检查当前遇到的命令是否需要停止自动播放
        /// </summary>
        public void CheckAndTurnOff(Command command)
        {
            if (!isOn)  //本来自动机制是关闭的
            {
                return;
            }
            foreach (Type type in commandsToStop)
            {
                if (command.GetType() == type)
                {
                    // The break makes sure TurnOff and its event fire only once per command.
                    TurnOff();
                    break;
                }
            }
        }
    }
}
