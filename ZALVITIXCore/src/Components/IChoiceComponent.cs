namespace ZALVITIX.Core.Components {
    using Core.Options;
    using System.Collections.Generic;

    /// <summary>
    /// Base components for options, buttons, questions, ...
    /// </summary>
    public interface IChoiceComponent : IModuleComponent, IPlayable, ITriggerComponent, IResettable, IUpdateable {
        /// <summary>
        /// A collection of all available options for this component
        /// </summary>
        /// <value>The collection of options available for this component</value>
        IEnumerable<IOption> Options { get; }

        /// <summary>
        /// When an instance (usually a UI element) is supposed to be rendered by a different
        /// object (usually the MainUI), this event is fired. It's used to allow re-using
        /// a UI element instead of creating new ones all the time.
        /// </summary>
        event System.Action<IChoiceComponent> RequestUI;

        /// <summary>
        /// Similarly to RequestUI, this event is fired when an instance is supposed to be
        /// disabled (in the sense of "deactivated", not "non-interactable" or something
        /// like that).
        /// </summary>
        event System.Action<IChoiceComponent> RequestDisableUI;

        /// <summary>
        /// Event is fired when an option of this component has been played.
        /// </summary>
        event System.Action<IChoiceComponent, IOption> ChooseOptionEvent;

        /// <summary>
        /// Event is fired when a premium option can not be chosen, because the user is not allowed to choose premium options.
        /// </summary>
        event System.Action<IChoiceComponent, IOption> PremiumOptionUnavailableEvent;

        /// <summary>
        /// Chooses the specified option.
        /// </summary>
        /// <param name="option">Option to choose.</param>
        void Choose(IOption option);

        /// <summary>
        /// Gets the iption at index.
        /// </summary>
        /// <returns>The iption at index.</returns>
        /// <param name="index">Index.</param>
        IOption GetOptionAtIndex(int index);

        /// <summary>
        /// Gets the index of the iption.
        /// </summary>
        /// <returns>The iption index.</returns>
        /// <param name="option">Option.</param>
        int GetOptionIndex(IOption option);
    }
}
