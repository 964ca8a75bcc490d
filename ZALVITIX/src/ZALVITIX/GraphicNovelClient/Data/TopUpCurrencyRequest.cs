/*
 * Names a currency to top up, with callbacks for success and failure.
 */
using System;

namespace ZALVITIX.GraphicNovelClient.Data
{

    public class TopUpCurrencyRequest
    {
        public string Currency { get; set; }
        public Action OnSuccess { get; set; }
        public Action OnFail { get; set; }
    }

}
