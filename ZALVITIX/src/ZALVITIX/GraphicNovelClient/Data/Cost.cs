/*
 * Holds a price as a currency name and an integer amount.
 */
using System;

namespace ZALVITIX.GraphicNovelClient.Data
{
    [Serializable]
    public class Cost
    {
        public string Currency;
        public int Amount;
    }
}
