/*
 * Declares an input component with a string ID that exposes its Text, plus a RequestingInput event
 * that carries a MarkerInputRequest.
 */
using System;
using ZALVITIX.Core.Components;
using ZALVITIX.Core;

namespace ZALVITIX.GraphicNovel.Components
{
	public interface IInputComponent : IModuleComponent, ITriggerComponent, IPlayable, IResettable, IIDIdentified<string>
	{
		string Text { get; }
		event Action<MarkerInputRequest> RequestingInput;
	}
}
