/*
 * Defines tracking event payloads. Each event has a colon-joined tag built by
 * AnalyticsUtils.MergeTags and a dictionary of named values. Currency events fill four fixed
 * values in the base constructor before the subclass sets its tag, and their typed properties read
 * those entries back by casting.
 */
using System.Collections.Generic;

namespace ZALVITIX.GraphicNovelClient
{
    public class StoreTrackingEvents
    {
        public abstract class BaseEvent
        {
            public string Tag { get; private set; }
            public Dictionary<string, object> Values { get; private set; }

            protected BaseEvent()
            {
                // Created here because base constructors run first, which lets subclass
                // constructors call AddValue right away.
                Values = new Dictionary<string, object>();
            }

            public BaseEvent SetTag(params string[] tags)
            {
                Tag = AnalyticsUtils.MergeTags(tags);
                return this;
            }

            public BaseEvent AddValue(string key, int value)
            {
                // Dictionary.Add throws on a duplicate key, so each value name can be added only
                // once per event. Returning this allows chained calls.
                Values.Add(key, value);
                return this;
            }

            public BaseEvent AddValue(string key, string value)
            {
                Values.Add(key, value);
                return this;
            }
        }
         
        public abstract class BaseCurrencyEvent : BaseEvent
        {
            protected BaseCurrencyEvent(string currency, int amount, string type, string item)
            {
                // Null or empty strings are stored as "none". The amount is stored as given,
                // including zero or negative values.
                AddValue("currency", string.IsNullOrEmpty(currency) ? "none" : currency);
                AddValue("amount", amount);
                AddValue("type", string.IsNullOrEmpty(type) ? "none" : type);
                AddValue("item", string.IsNullOrEmpty(item) ? "none" : item);
            }

            public string Currency { get { return (string)Values["currency"]; } }
            public int Amount { get { return (int) Values["amount"]; } }
            public string Type { get { return (string) Values["type"]; } }
            public string Item { get { return (string) Values["item"]; } }
        }

        public class Progress : BaseEvent
        {
            public Progress(int value, params string[] tags)
            {
                SetTag(tags);
                AddValue("progress", value);
            }

            /// <summary>
            /// Reads back the value added in the constructor. The tag does not include this value,
            /// so FireUnique treats progress events with the same tags as repeats whatever their
            /// value.
            /// </summary>
            public int Value { get { return (int) Values["progress"]; } }
        }

        public class Funnel : BaseEvent
        {
            public Funnel(params string[] tags)
            {
                SetTag(tags);
            }
        }

        public class CurrencySpent : BaseCurrencyEvent 
        {
            public CurrencySpent(string currency, int amount, string type, string item) : base(currency, amount, type, item)
            {
                // The tag is "currency:sink". Rewarded and purchased currency both use
                // "currency:source", so deduplication by tag treats them as the same event.
                SetTag("currency", "sink");
            }
        }

        public class CurrencyRewarded : BaseCurrencyEvent
        {
            public CurrencyRewarded(string currency, int amount, string type, string item) : base(currency, amount, type, item)
            {
                SetTag("currency", "source");
            }
        }

        public class CurrencyPurchased : BaseCurrencyEvent
        {
            public CurrencyPurchased(string currency, int amount, string type, string item) : base(currency, amount, type, item)
            {
                SetTag("currency", "source");
            }
        }

        public class InAppPurchase : BaseCurrencyEvent
        {
            public string Receipt { get; private set; }
            
            public InAppPurchase(string currency, int amount, string type, string item, string receipt) : base(currency, amount, type, item)
            {
                // The tag is "business:iap". The receipt is kept as a property, not in Values.
                SetTag("business", "iap");
                Receipt = receipt;
            }
        }
    }
}
