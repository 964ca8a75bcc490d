/*
 * Declares a countdown that starts from a number of remaining seconds, can be stopped, reports
 * whether it is active, and signals completion through an event.
 */
using System;

namespace ZALVITIX.Mobile.Data.CurrencyGeneration
{
    public interface ICurrencyGenerationTimer
    {
        bool IsActive { get; }

        event Action TimerCompletedGenerationOfCurrency;

        void StartTimer( double lengthOfSecondsRemainingToGenerateCurrency );

        void StopTimer();
    }
}
