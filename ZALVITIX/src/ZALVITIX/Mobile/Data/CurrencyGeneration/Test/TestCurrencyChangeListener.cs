/*
 * Test double for the currency notifier. Assigning Amount stores the value and raises
 * CurrencyChangedToAmount with it every time, even when unchanged, while the constructors set the
 * value silently.
 */
using System;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration.Test
{
    public class TestCurrencyChangeListener : ICurrencyChangeNotifier
    {
        private int _amount;

        public TestCurrencyChangeListener(int amount, Action<int> currencyChangeAmountCallback)
            : this(amount)
        {

            // The callback is subscribed after the amount is stored, so it is not called for the
            // initial value.
            CurrencyChangedToAmount += currencyChangeAmountCallback;
        }

        public TestCurrencyChangeListener(int amount)
        {
            _amount = amount;
        }


        public TestCurrencyChangeListener()
        {
            _amount = 0;
        }

        public int Amount 
        { 
            get 
            { 
                return _amount; 
            } 
            set
            { 
                _amount = value;
                if (CurrencyChangedToAmount != null)
                {
                    CurrencyChangedToAmount(_amount);
                }
            }
            
        }

        public event Action<int> CurrencyChangedToAmount;
    }
}
