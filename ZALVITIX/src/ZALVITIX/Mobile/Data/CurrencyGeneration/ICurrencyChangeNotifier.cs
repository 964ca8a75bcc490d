/*
 * Declares an event that carries the currency amount after a change.
 */
using System;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
	public interface ICurrencyChangeNotifier
	{
		event Action<int> CurrencyChangedToAmount;
	}
}
