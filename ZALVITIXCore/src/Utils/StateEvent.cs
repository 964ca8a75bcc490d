namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// An event a state can have a transition for; events are told apart by instance.
    /// </summary>
    public class StateEvent : IStateEvent
    {
        public string Name { get; private set; }

        public StateEvent(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class InitializeEvent : StateEvent
    {
        public InitializeEvent(string name) : base(name)
        {
        }
    }

    public class UninitializeEvent : StateEvent
    {
        public UninitializeEvent(string name) : base(name)
        {
        }
    }
}
