using System;
using System.Collections.Generic;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;

namespace ZALVITIX.Core.Components
{
	/// <summary>
	/// Base choice component that handles choosing or getting options. This doesn't have any difference from a branching;
	/// the main difference is a choice component would present itself to the player in a UI, while a branching would
	/// not present itself to any player and will automatically pick an option based on its triggers as soon as possible.
	/// </summary>
	public abstract class BaseChoiceComponent : IChoiceComponent
	{
		public event Action<IChoiceComponent> RequestDisableUI = delegate { };

		public event Action<IChoiceComponent> RequestUI = delegate { };

		public event Action<IChoiceComponent, IOption> ChooseOptionEvent = delegate { };

		public event Action<IChoiceComponent, IOption> PremiumOptionUnavailableEvent = delegate { };

		public string ID { get; private set; }
		public IEnumerable<IOption> Options { get { return _options; } }
		public IEnumerable<ITrigger> Triggers { get; private set; }

		private readonly List<IOption> _options;
		private List<IUpdateable> _optionsToUpdate;
		private readonly IPremiumOptionChecker _premiumOptionChecker;

		public BaseChoiceComponent(string id, IEnumerable<IOption> options, IPremiumOptionChecker premiumOptionChecker = null)
		{
			ID = id;
			_options = new List<IOption>(options);
			var triggers = new List<ITrigger>(_options.Count);
			foreach (IOption option in _options)
				triggers.Add(option.Trigger);
			// Only options that implement IUpdateable are updated each tick.
			_optionsToUpdate = options.ConvertAllFilterNull<IUpdateable>();
			_premiumOptionChecker = premiumOptionChecker;

			Triggers = triggers;
		}

		public void Choose(IOption option)
		{
			// Unavailable options are ignored after logging, and no event is raised.
			if (!option.IsAvailable)
			{
				UnityEngine.Debug.LogError(string.Format("Option is not available so it can not be chosen! {0}", option));
				return;
			}

			if (option.IsPremium)
			{
				// Check if the player should have access to do this action. Either:
				// they should already own it (because it was restored), or
				// they can afford it (and so have the options to double-check first).
				bool canDo = _premiumOptionChecker != null && (_premiumOptionChecker.HasAlreadyPurchased(option) || _premiumOptionChecker.CanAffordOption(option));
				if (!canDo)
				{
					OnPremiumOptionUnavailable(option);
					return;
				}
			}

			// The trigger runs before listeners hear of the choice.
			option.Trigger.Invoke();
			ChooseOptionEvent(this, option);
		}

		public IOption GetOptionAtIndex(int index)
		{
			// Negative indexes are not checked and throw from the list.
			if (index < _options.Count)
				return _options[index];
			else
				return null;
		}

		public int GetOptionIndex(IOption option)
		{
			return _options.IndexOf(option);
		}

		public void Play()
		{
			DispatchRequestUI();
		}

		/// <summary>
		/// The UI is hidden before options reset.
		/// </summary>
		public void Reset()
		{
			DispatchRequestDisableUI();
			var resettableOptions = _options.ConvertAllFilterNull<IResettable>();
			foreach (IResettable option in resettableOptions)
				option.Reset();
		}

		private void DispatchRequestDisableUI()
		{
			RequestDisableUI(this);
		}

		private void DispatchRequestUI()
		{
			RequestUI(this);
		}

		private void OnPremiumOptionUnavailable(IOption option)
		{
			PremiumOptionUnavailableEvent(this, option);
		}

		public void Update(int timeMs)
		{
			foreach (IUpdateable option in _optionsToUpdate)
				option.Update(timeMs);
		}
	}
}
