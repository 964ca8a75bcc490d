/*
 * Placeholder module component that carries only an ID; the parameterless constructor leaves the
 * ID null.
 */
using ZALVITIX.Core.Components;

namespace ZALVITIX.Core.Components
{
    public class NullModuleComponent : IModuleComponent
    {
        public string ID { get; private set; }

        public NullModuleComponent(string id) { ID = id; }
        public NullModuleComponent() : this(null) { }
    }
}
