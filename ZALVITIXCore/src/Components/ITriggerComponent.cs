/*
 * An identified module component that exposes its triggers as a sequence.
 */
namespace ZALVITIX.Core.Components {
    using System.Collections.Generic;

    public interface ITriggerComponent: IModuleComponent, IIDIdentified<string> {
        IEnumerable<ITrigger> Triggers { get; }
    }
}
