namespace ZALVITIX.Core.Components
{
    /// <summary>
    /// A component whose triggers are polled when the module plays; the first available one is
    /// invoked.
    /// </summary>
    public interface IBranchingComponent : ITriggerComponent, IPlayable
    {
    }
}
