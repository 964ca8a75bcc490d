// Stand-in for the game's admin backend (outside code): the cloud service that keeps a player's wallet, book states and push registrations.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace AdminServer
{
    /// <summary>
    /// Answers log events (an event key and its attributes) for one player. It serves the catalog it
    /// is given (StoreProperties, Offers, BookStore, Versions) and computes every other answer from
    /// what it keeps: the wallet (currency code to amount, opened at first use with the signup amounts of the
    /// store properties), the mutations applied to it, book states and push registrations. Wallet
    /// answers carry the whole wallet as "set" mutations and the server timestamp (Unix ms).
    /// Errors are {"code":n,"message":...}; code 3 rejects a save state whose timestamp is older than
    /// the kept one. Real purchases are unpaid unless the product is in PaidProducts.
    /// </summary>
    public class AdminBackendServer
    {
        public const int InvalidTimestampCode = 3;

        /// <summary>The backend the app reaches; null when it cannot be reached.</summary>
        public static AdminBackendServer Current { get; set; }

        public JObject StoreProperties { get; set; }
        public JArray Offers { get; set; } = new JArray();
        public JObject BookStore { get; set; }
        public JObject Versions { get; set; } = new JObject();

        public readonly HashSet<string> PaidProducts = new HashSet<string>();
        public readonly List<JObject> Mutations = new List<JObject>();
        public readonly Dictionary<string, JObject> BookStates = new Dictionary<string, JObject>();
        /// <summary>Push ID by registration ID.</summary>
        public readonly Dictionary<string, string> PushRegistrations = new Dictionary<string, string>();
        public readonly List<KeyValuePair<string, JObject>> Events = new List<KeyValuePair<string, JObject>>();
        public long KeyGenerationTime { get; private set; }

        private Dictionary<string, int> _wallet;
        private readonly HashSet<string> _finishedChapters = new HashSet<string>();
        private long _timestamp;

        public Dictionary<string, int> Wallet
        {
            get
            {
                if (_wallet == null)
                {
                    var signup = StoreProperties?["Wallet"];
                    _wallet = new Dictionary<string, int>
                    {
                        { "VCKEY", signup?.Value<int>("SignupKeys") ?? 0 },
                        { "VCDIA", signup?.Value<int>("SignupDiamonds") ?? 0 },
                    };
                }
                return _wallet;
            }
        }

        /// <summary>
        /// Sends an event to Current. On the next frame the callback gets the response JSON, or the
        /// errors JSON, or neither when no backend can be reached.
        /// </summary>
        public static void Send(string eventKey, string attributesJson, Action<string, string> callback)
        {
            var server = Current;
            string response = null, errors = null;
            if (server != null)
            {
                try
                {
                    response = server.Handle(eventKey, JObject.Parse(attributesJson)).ToString(Formatting.None);
                }
                catch (BackendError e)
                {
                    errors = new JObject { { "code", e.Code }, { "message", e.Message } }.ToString(Formatting.None);
                }
                catch (Exception e) when (e is JsonException || e is InvalidCastException || e is NullReferenceException || e is ArgumentException)
                {
                    errors = new JObject { { "code", 400 }, { "message", "bad request: " + e.Message } }.ToString(Formatting.None);
                }
            }
            Engine.RunNextFrame(() => callback(response, errors));
        }

        public JObject Handle(string eventKey, JObject attributes)
        {
            Events.Add(new KeyValuePair<string, JObject>(eventKey, attributes));
            var bookId = (string)attributes["bookId"];
            var chapterId = (string)attributes["chapterId"];
            switch (eventKey)
            {
                case "STORE_GetProperties":
                    return (JObject)Require(StoreProperties, "store properties").DeepClone();
                case "STORE_GetOffers":
                    return new JObject { { "offers", Offers.DeepClone() }, { "timestamp", _timestamp } };
                case "STORE_FakePurchase":
                    return Purchase((string)attributes["productId"]);
                case "BOOK_GetAll":
                    return new JObject { { "bookstore", Require(BookStore, "book store").DeepClone() } };
                case "VERSION_Update":
                    return (JObject)Versions.DeepClone();
                case "WALLET_Refresh":
                    return WalletAnswer("mutations");
                case "WALLET_SendMutationQueue":
                    foreach (var mutation in JObject.Parse((string)attributes["queue"]).Value<JArray>("OfflineQueue"))
                    {
                        TryApply((JObject)mutation);
                    }
                    return WalletAnswer("walletMutations");
                case "WALLET_GenerateKeys":
                    var softCap = StoreProperties?["Wallet"]?.Value<int>("KeySoftCap") ?? int.MaxValue;
                    var keys = Math.Min((int)attributes["amount"], Math.Max(0, softCap - Wallet["VCKEY"]));
                    Apply(Mutation(keys, "increment", "VCKEY", "keyGeneration"));
                    return WalletAnswer("mutations");
                case "WALLET_SyncKeyGenerationTime":
                    KeyGenerationTime = (long)attributes["timestamp"];
                    return new JObject { { "keyGenerationTime", KeyGenerationTime } };
                case "CHAPTER_Start":
                    return Charge(EventModifier("StartChapterCost"));
                case "CHAPTER_Restart":
                    return Charge(EventModifier("RestartChapterCost"));
                case "CHAPTER_Finish":
                    if (_finishedChapters.Add(bookId + "/" + chapterId))
                    {
                        Apply(EventModifier("FinishChapterFirstTimeBonus"));
                    }
                    return WalletAnswer("mutations");
                case "CHAPTER_SelectOption":
                    return SelectOption(bookId, (string)attributes["optionId"], (string)attributes["premiumTierId"]);
                case "BOOKSTATE_GetAll":
                    var states = new JObject();
                    foreach (var state in BookStates)
                    {
                        states.Add(state.Key, new JObject { { "timestamp", state.Value["timestamp"] } });
                    }
                    return new JObject { { "bookstates", states } };
                case "BOOKSTATE_Get":
                    return BookStates.ContainsKey(bookId) ? new JObject { { "bookState", BookStates[bookId].DeepClone() } } : new JObject();
                case "BOOKSTATE_SaveBook":
                    var sent = JObject.Parse((string)attributes["state"]);
                    var book = CheckedState(bookId, sent.Value<long>("timestamp"));
                    foreach (var field in sent)
                    {
                        if (field.Key != "chapters" && field.Key != "timestamp")
                        {
                            book[field.Key] = field.Value.DeepClone();
                        }
                    }
                    return Touch(book);
                case "BOOKSTATE_SaveChapter":
                    var chapterBook = CheckedState(bookId, (long)attributes["timestamp"]);
                    chapterBook["chapters"][chapterId] = JObject.Parse((string)attributes["state"]);
                    return Touch(chapterBook);
                case "BOOKSTATE_Reset":
                    var old = CheckedState(bookId, (long)attributes["timestamp"]);
                    BookStates.Remove(bookId);
                    var reset = CheckedState(bookId, 0);
                    reset["timestamp"] = old["timestamp"];
                    return Touch(reset);
                case "BOOKSTATE_ClearAll":
                    BookStates.Clear();
                    return new JObject();
                case "PUSH_Register":
                    var pushId = (string)attributes["pushId"];
                    var registrationId = PushRegistrations.FirstOrDefault(r => r.Value == pushId).Key ?? Guid.NewGuid().ToString("N");
                    PushRegistrations[registrationId] = pushId;
                    return new JObject { { "registrationId", registrationId } };
                case "PUSH_Deregister":
                    if (!PushRegistrations.Remove((string)attributes["registrationId"]))
                    {
                        throw new BackendError(404, "unknown registration " + attributes["registrationId"]);
                    }
                    return new JObject();
                default:
                    throw new BackendError(404, "unknown event " + eventKey);
            }
        }

        private static JToken Require(JToken value, string what)
        {
            if (value == null)
            {
                throw new BackendError(404, "no " + what);
            }
            return value;
        }

        private static JObject Mutation(int amount, string modifier, string currency, string descriptor)
        {
            return new JObject { { "Amount", amount }, { "Modifier", modifier }, { "Currency", currency }, { "EventDescriptor", descriptor } };
        }

        private JObject EventModifier(string name)
        {
            var modifiers = Require(StoreProperties, "store properties")["Book"]?["EventModifiers"] ?? new JArray();
            var modifier = Require(modifiers.FirstOrDefault(m => (string)m["name"] == name), "event modifier " + name);
            return Mutation((int)modifier["amount"], (string)modifier["modifier"], (string)modifier["currency"], name);
        }

        /// <summary>A decrement the wallet cannot cover is refused and changes nothing.</summary>
        private bool TryApply(JObject mutation)
        {
            var currency = (string)mutation["Currency"];
            var amount = (int)mutation["Amount"];
            int balance;
            Wallet.TryGetValue(currency, out balance);
            switch ((string)mutation["Modifier"])
            {
                case "increment": balance += amount; break;
                case "decrement":
                    if (balance < amount)
                    {
                        return false;
                    }
                    balance -= amount;
                    break;
                case "set": balance = amount; break;
                default: return false;
            }
            Wallet[currency] = balance;
            Mutations.Add(mutation);
            _timestamp = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), _timestamp + 1);
            return true;
        }

        private void Apply(JObject mutation)
        {
            if (!TryApply(mutation))
            {
                throw new BackendError(402, "insufficient " + mutation["Currency"] + " for " + mutation["EventDescriptor"]);
            }
        }

        private JObject Charge(JObject mutation)
        {
            Apply(mutation);
            return WalletAnswer("mutations");
        }

        private JObject WalletAnswer(string key)
        {
            var mutations = new JArray(Wallet.Select(c => Mutation(c.Value, "set", c.Key, "wallet")));
            return new JObject { { key, mutations }, { "timestamp", _timestamp } };
        }

        private JObject SelectOption(string bookId, string optionId, string tierId)
        {
            var tier = Require(Require(StoreProperties, "store properties")["Premium"]?[tierId ?? ""], "premium tier " + tierId);
            var purchased = (JArray)CheckedState(bookId, long.MaxValue)["purchasedPremiumOptions"];
            if (!purchased.Any(o => (string)o == optionId))
            {
                Apply(Mutation((int)tier["cost"], "decrement", (string)tier["currency"], "PickPremiumOption"));
                purchased.Add(optionId);
                Touch(BookStates[bookId]);
            }
            return WalletAnswer("mutations");
        }

        private JObject Purchase(string productId)
        {
            var offer = Require(Offers.FirstOrDefault(o => (string)o["googleProductId"] == productId), "offer " + productId);
            if (!PaidProducts.Contains(productId))
            {
                throw new BackendError(402, "purchase of " + productId + " not paid");
            }
            var purchased = offer.Value<int>("purchased");
            var maxQuantity = offer.Value<int?>("maxQuantity");
            if (maxQuantity != null && purchased >= maxQuantity)
            {
                throw new BackendError(409, "offer " + productId + " bought out");
            }
            foreach (var currency in offer["currencies"] ?? new JArray())
            {
                Apply(Mutation((int)currency["amount"], "increment", (string)currency["code"], "purchase"));
            }
            offer["purchased"] = purchased + 1;
            return WalletAnswer("mutations");
        }

        /// <summary>The kept state of the book (created empty), after checking that the sender's
        /// timestamp is not older than it.</summary>
        private JObject CheckedState(string bookId, long senderTimestamp)
        {
            if (string.IsNullOrEmpty(bookId))
            {
                throw new BackendError(400, "no book ID");
            }
            JObject state;
            if (!BookStates.TryGetValue(bookId, out state))
            {
                state = new JObject
                {
                    { "savedEntityId", bookId }, { "timestamp", 0L }, { "currentChapterNumber", 0 }, { "isPinned", false },
                    { "purchasedPremiumOptions", new JArray() }, { "chapterCompletionCounts", new JObject() }, { "chapters", new JObject() },
                };
                BookStates[bookId] = state;
            }
            if (senderTimestamp < state.Value<long>("timestamp"))
            {
                throw new BackendError(InvalidTimestampCode, "invalid timestamp for book " + bookId);
            }
            return state;
        }

        private static JObject Touch(JObject state)
        {
            var timestamp = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), state.Value<long>("timestamp") + 1);
            state["timestamp"] = timestamp;
            return new JObject { { "timestamp", timestamp } };
        }

        private class BackendError : Exception
        {
            public BackendError(int code, string message) : base(message)
            {
                Code = code;
            }

            public int Code { get; private set; }
        }
    }
}
