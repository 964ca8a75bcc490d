/*
 * Declares a named, saveable and loadable state-machine state that initialises asynchronously,
 * says whether it can be the start state, and reacts to leaving the application.
 */
using ZALVITIX.Core.SaveState;
using RSG;

namespace ZALVITIX.GraphicNovelClient.Control
{
    public interface IGameStateMachineState : ISaveable, ILoadable
    {
        string Name { get; }
        bool IsValidStartState { get; }
        IPromise InitStateAsync();
        void OnLeaveApplication();
    }
}
