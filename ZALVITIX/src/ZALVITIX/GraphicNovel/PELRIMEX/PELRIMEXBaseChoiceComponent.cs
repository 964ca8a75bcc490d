/*
 * Holds a fixed list of options for one story choice and carries out the player's pick. Play asks
 * the UI to show the choice, and Reset asks it to disable and then resets any options that
 * implement IResettable. Choose rejects unavailable options, sends premium options through the
 * premium option manager's asynchronous purchase and completes free ones at once. On success the
 * option's trigger fires before ChooseOptionEvent. Update forwards elapsed time to the updateable
 * options.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Options;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace ZALVITIX.GraphicNovel.PELRIMEX
{
  public abstract class PELRIMEXBaseChoiceComponent : IChoiceComponent
  {
    private readonly List<IOption> _options;
    private List<IUpdateable> _optionsToUpdate;
    private IPremiumOptionManager _premiumOptionManager;

    public PELRIMEXBaseChoiceComponent(string id, IEnumerable<IOption> options, IPremiumOptionManager premiumOptionManager)
    {
      ID = id;
      _options = new List<IOption>(options);

      // Triggers hold each option's trigger in option order, one per option, so an index into
      // Triggers matches GetOptionAtIndex.
      var triggers = new List<ITrigger>(_options.Count);
      foreach(var option in _options)
      {
        triggers.Add(option.Trigger);
      }
			_optionsToUpdate = EnumerationExtensions.ConvertAllFilterNull<IUpdateable>(options);
			
      Triggers = triggers;

      _premiumOptionManager = premiumOptionManager;
    }

    #region Implementation of IIDIdentified

    public string ID { get; private set; }

    #endregion

    #region Implementation of IChoiceComponent

    public IEnumerable<IOption> Options
    {
      get { return _options; }
    }

    public IEnumerable<ITrigger> Triggers { get; private set; }

    public event Action<IChoiceComponent> RequestDisableUI;

    public event Action<IChoiceComponent> RequestUI;

    public event Action<IChoiceComponent, IOption> ChooseOptionEvent;

    public event Action<IChoiceComponent, IOption> PremiumOptionUnavailableEvent;

    public void Choose(IOption option)
    {
      if (!option.IsAvailable)
      {
        Debug.LogError(string.Format("Option is not available so it can not be chosen! {0}", option));
        return;
      }

      if (option.IsPremium)
      {
        // Completion comes later, when the purchase promise settles. A failed purchase is only
        // logged, so neither the trigger nor ChooseOptionEvent fires.
        _premiumOptionManager.PurchasePremiumOption(option)
        .Done(result => OnPurchaseResolve(option, result));
      }
      else
      {
        OnSelectOptionSuccess(option);
      }
    }

    private void OnPurchaseResolve(IOption option, PremiumOptionPurchaseResult result)
    {
      if (result.success)
      {
        OnSelectOptionSuccess(option);
      }
      else
      {
        OnSelectOptionFailed(option, result.errMsg);
      }
    }

    private void OnSelectOptionSuccess(IOption option)
    {
      Debug.Log("OnSelectOptionSuccess");

      // The trigger is invoked before subscribers are told of the choice.
      option.Trigger.Invoke();
      if (ChooseOptionEvent != null)
      {
        ChooseOptionEvent(this, option);
      }
    }

    private void OnSelectOptionFailed(IOption option, string errorMsg)
    {
       Debug.LogErrorFormat ("OnSelectOptionFailed optionid:{0}, premiumName:{1}, errMsg:{2}", option.ID, option.PremiumTier.Name, errorMsg);
    }
      
    public IOption GetOptionAtIndex(int index)
    {
      // An index at or past the end yields null; with three options, index 3 returns null.
      if(index < _options.Count)
      {
        return _options[index];
      }

      return null;
    }

    public int GetOptionIndex(IOption option)
    {
      // List.IndexOf compares with Equals and gives -1 for an option not in the list.
      return _options.IndexOf(option);
    }

    public void Play()
    {
      FireRequestUI();
    }

    public void Reset()
    {
      FireRequestDisableUI();
      List<IResettable> resettableOptions = EnumerationExtensions.ConvertAllFilterNull<IResettable>(_options);
      foreach(IResettable option in resettableOptions)
      {
        option.Reset();
      }
    }

    private void FireRequestDisableUI()
    {
      if(RequestDisableUI != null)
      {
        RequestDisableUI(this);
      }
    }

    private void FireRequestUI()
    {
      if(RequestUI != null)
      {
        RequestUI(this);
      }
    }

    private void OnPremiumOptionUnavailable(IOption option)
    {
      if(PremiumOptionUnavailableEvent != null)
      {
        PremiumOptionUnavailableEvent(this, option);
      }
    }

    #endregion

    #region Implementation of IUpdateable
    public void Update(int timeMs){
			// Uses the list built in the constructor, so options that are not updateable are
			// skipped.
			foreach (IUpdateable uItem in _optionsToUpdate)
			{
				uItem.Update(timeMs);
			}
		}

    #endregion

  }
}
