/*
 * Shared enums and a delegate for logging levels, game events and touch events. Log levels use one
 * bit each so they can be combined as flags, with ALL covering every bit.
 */
using UnityEngine;

public enum E_LogLevel
{
    NONE = 0x00,
    DEBUG = 0x01,
    INFO = 0x02,
    WARNING = 0x04,
    ERROR = 0x08,
    EXCEPTION = 0x10,
    CRITICAL = 0x20,
    ASSERT = 0x40,
    ALL = 0xFF,
};

[System.Serializable]
public enum EnumEventType
{
    /// <summary>
    /// EventTypeBegin and EventTypeEnd bracket the real event values, which are numbered in order
    /// after 0.
    /// </summary>
    EventTypeBegin = 0,
    EventTypeReCoin,
    EventTypeReDiamond,
    EventTypeFungusMail,
    PhoneCall_UI_Continue,
    PhoneCall_Command_Incoming,
    PhoneCall_Command_Dialog,
    PhoneCall_Command_Hungup,
    PhoneCall_PlayBlock,
    Wechat_UI_Incoming,
    Wechat_UI_Msg,
    Wechat_UI_Quit,
    Wechat_Command_Next,
    Wechat_Command_Exit,
    EventTypeEnd
};

public enum EnumTouchEventType
{
    OnClick,
    OnDoubleClick,
    OnDown,
    OnUp,
    OnEnter,
    OnExit,
    OnSelect,
    OnUpdateSelect,
    OnDeSelect,
    OnDrag,
    OnDragEnd,
    OnDrop,
    OnScroll,
    OnMove,
};


/// <summary>
/// Handler for touch events: the GameObject that received it, one argument object and any extra
/// parameters.
/// </summary>
public delegate void OnTouchEventHandle(GameObject _listener, object _args, params object[] _params);
