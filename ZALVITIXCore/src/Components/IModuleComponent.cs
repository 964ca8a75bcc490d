namespace ZALVITIX.Core.Components
{
    /// <summary>
    /// A part of a module (staging, time, choice, branching ...), kept in the module's component
    /// container under its ID.
    /// </summary>
    public interface IModuleComponent : IIDIdentified<string>
    {
    }
}
