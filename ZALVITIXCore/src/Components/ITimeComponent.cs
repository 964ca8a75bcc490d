namespace ZALVITIX.Core.Components {
    /// <summary>
    /// Only "time" component.
    /// Can be played, paused, reset - main object is expected to keep track of time elapsed.
    /// 
    /// Whether or not the time should be displayed somewhere is left up to whatever implements it AND uses it.
    /// </summary>
    public interface ITimeComponent : IModuleComponent, IPlayable, IResettable, IPauseable, ITriggerComponent {
        /// <summary>
        /// Integer value with no change event of its own. Timing signals reach consumers through
        /// the triggers of ITriggerComponent.
        /// </summary>
        int Time { get; }
    }
}
