/*
 * Test double for generation properties whose setters change values silently. Listeners only hear
 * of changes when TriggerUpdateProperties raises UpdatedProperties with this same instance.
 */
using System;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration.Test
{
    public class TestCurrencyGenProperties : ICurrencyGenerationProperties
    {
        private int _softCap;
        private double _timeInterval;

        /// <summary>
        /// Cap 0 and interval 0 make CurrencyGenerationUtils return 0, so nothing is generated.
        /// </summary>
        public TestCurrencyGenProperties() : this(0, 0) { }
        public TestCurrencyGenProperties(int softCap, double interval)
        {
            _softCap = softCap;
            _timeInterval = interval;
        }

        public int CurrencyGenerationSoftCap { get { return _softCap; } set { _softCap = value; } }
        public double LengthOfTimeInSecondsToGeneratedCurrency { get { return _timeInterval; } set { _timeInterval = value; } }

        public event Action<ICurrencyGenerationProperties> UpdatedProperties;
        public void TriggerUpdateProperties()
        {
            if (UpdatedProperties != null)
            {
                UpdatedProperties(this);
            }
        }
    }
}
