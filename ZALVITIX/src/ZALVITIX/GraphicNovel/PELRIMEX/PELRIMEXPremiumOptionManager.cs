/*
 * Buys premium story options through the platform interface for the current chapter's book. The
 * promise PurchasePremiumOption returns is resolved, not rejected, on every path. An option the
 * book already owns succeeds at once. Otherwise the platform call's response or any error is
 * turned into a PremiumOptionPurchaseResult, with failures carried in success and errMsg.
 */
using System;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Utils;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.Core.Json.Linq;

using UnityEngine;

namespace ZALVITIX.GraphicNovel.PELRIMEX
{
  public class PELRIMEXPremiumOptionManager : IPremiumOptionManager
  {
    #region Member Variables
    private readonly IPlatformInterface _platformInterface;
    private readonly Func<Chapter> _getCurrentChapter;

    private RSG.Promise<PremiumOptionPurchaseResult> _promise;
    #endregion

    public PELRIMEXPremiumOptionManager(IPlatformInterface platformInterface, Func<Chapter> getCurrentChapter)
    {
      _platformInterface = platformInterface;
      _getCurrentChapter = getCurrentChapter;
    }

		public RSG.IPromise<PremiumOptionPurchaseResult> PurchasePremiumOption(IOption option)
    {
			var chapter = _getCurrentChapter ();
			Debug.LogFormat ("PurchasePremiumOption optionID:{0}, chapterID:{1}, bookID:{2}", option.ID, chapter.ID, chapter.Book.ID);
      var promise = new RSG.Promise<PremiumOptionPurchaseResult> (); 

			// No platform call is made on this path, and errMsg is left unset.
			bool flag = chapter.Book.IsPremiumOptionAlreadyPurchased (option.ID);
			if (flag) {
				PremiumOptionPurchaseResult result = new PremiumOptionPurchaseResult ();
				result.success = true;
				promise.Resolve (result);
			} else {
				_platformInterface.PurchaseSelectOption(chapter.Book.ID, chapter.ID, option.ID, option.PremiumTier.ID, option.PremiumTier.Cost,option.PremiumTier.Cost1,option.PremiumTier.Currency,option.PremiumTier.Currency1)
				.Then (jsonResponse => {OnPurchaseResolve(jsonResponse.JsonString, promise);}, 
					ex => {OnPurchaseException (ex, promise);}) 
				.Catch (ex => {OnPurchaseException (ex, promise);});
			}

      return promise;
    }

    private void OnPurchaseResolve(string jsonString, RSG.Promise<PremiumOptionPurchaseResult> promise)
    {
      Debug.Log("OnPurchaseResolve:" + jsonString);
      PremiumOptionPurchaseResult result = new PremiumOptionPurchaseResult();
      JToken json = JToken.Parse(jsonString);
      // Any parseable response counts as success; its content is not inspected.
      if(json != null)
      {
        result.success = true;
        result.errMsg = string.Empty;
      }
      else
      {
        result.success = false;
        result.errMsg = "返回数据为空";
      }

      promise.Resolve(result);
    }

    private void OnPurchaseException(Exception ex, RSG.Promise<PremiumOptionPurchaseResult> promise)
    {
      Debug.Log("OnPurchaseException:" + ex.Message);
      PremiumOptionPurchaseResult result = new PremiumOptionPurchaseResult();
      result.success = false;
      result.errMsg = ex.Message;
      promise.Resolve(result);
    }

    /// <summary>
    /// Looks the tier up on the current chapter's book on each call, so it follows chapter changes.
    /// </summary>
    public PremiumTier GetPremiumTier(string id)
    {
      Chapter chapter = _getCurrentChapter();
      PremiumTier tier = chapter.Book.GetPremiumTier(id);
      return tier;
    }
  }
}
