using System;
using System.Collections.Generic;

namespace ALDELIX
{
    /// <summary>
    /// An event of the ALDELIX event bus, named by its EnumEventType.
    /// </summary>
    public class BaseEventArgs
    {
        public readonly EnumEventType type;

        public BaseEventArgs(EnumEventType type)
        {
            this.type = type;
        }
    }

    public class EventArgsOne<T> : BaseEventArgs
    {
        public readonly T param1;

        public EventArgsOne(EnumEventType type, T param1)
            : base(type)
        {
            this.param1 = param1;
        }
    }

    public class EventArgsTwo<T1, T2> : BaseEventArgs
    {
        public readonly T1 param1;
        public readonly T2 param2;

        public EventArgsTwo(EnumEventType type, T1 param1, T2 param2)
            : base(type)
        {
            this.param1 = param1;
            this.param2 = param2;
        }
    }

    /// <summary>
    /// The ALDELIX event bus: TriggerEvent calls, in the order they were added, the listeners of
    /// the event's type. A listener added during a trigger is called from the next trigger on; one
    /// removed during a trigger is not called again.
    /// </summary>
    public class EventDispatcher : Singleton<EventDispatcher>
    {
        private readonly Dictionary<EnumEventType, List<Delegate>> listeners = new Dictionary<EnumEventType, List<Delegate>>();

        public void AddListener(EnumEventType type, Action<BaseEventArgs> handler)
        {
            AddListener<BaseEventArgs>(type, handler);
        }

        /// <summary>
        /// The handler receives the events of that type whose arguments are a T.
        /// </summary>
        public void AddListener<T>(EnumEventType type, Action<T> handler) where T : BaseEventArgs
        {
            List<Delegate> list;
            if (!listeners.TryGetValue(type, out list))
            {
                list = new List<Delegate>();
                listeners.Add(type, list);
            }
            list.Add(handler);
        }

        public void RemoveListener(EnumEventType type, Action<BaseEventArgs> handler)
        {
            RemoveListener<BaseEventArgs>(type, handler);
        }

        public void RemoveListener<T>(EnumEventType type, Action<T> handler) where T : BaseEventArgs
        {
            List<Delegate> list;
            if (listeners.TryGetValue(type, out list))
            {
                list.Remove(handler);
            }
        }

        public void TriggerEvent(BaseEventArgs args)
        {
            List<Delegate> list;
            if (!listeners.TryGetValue(args.type, out list))
            {
                return;
            }
            foreach (Delegate handler in list.ToArray())
            {
                if (!list.Contains(handler))
                {
                    continue;
                }
                Action<BaseEventArgs> baseHandler = handler as Action<BaseEventArgs>;
                if (baseHandler != null)
                {
                    baseHandler(args);
                }
                else if (handler.GetType().GetGenericArguments()[0].IsInstanceOfType(args))
                {
                    handler.DynamicInvoke(args);
                }
            }
        }
    }
}
