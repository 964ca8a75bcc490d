/*
 * Combines a named SimpleState, with its optional enter, update and exit delegates passed to the
 * base, and a ModuleStateType exposed as Type.
 */
using System;
using ZALVITIX.Core.Modules;

namespace ZALVITIX.Core.Utils
{
    public class SimpleModuleState : SimpleState, IModuleState
    {
        public ModuleStateType Type { get; private set; }

        public SimpleModuleState(string name, ModuleStateType type, EnterDelegate enterAction = null, UpdateDelegate updateAction = null, ExitDelegate exitAction = null) : base(name, enterAction, updateAction, exitAction)
        {
            this.Type = type;
        }
    }
}
