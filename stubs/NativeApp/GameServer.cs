// Stand-in for the native app's game server (outside code): answers the app's HTTP routes from the states, files and balance it keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NativeApp
{
    /// <summary>
    /// The server behind the native app, for one signed-in player. Every reply has the shape
    /// {"code":0,"msg":"...","data":{...},"requestUrl":"route"}; a code other than 0 is a failure.
    /// Book states are kept per game with their chapter states, premium purchases and play time;
    /// purchases are paid from Balance (currency code to amount), which starts empty, so nothing is
    /// paid until a caller adds to it (a price of 0 or less is no price in that currency).
    /// </summary>
    public class GameServer
    {
        public const string Keys = "VCKEY";
        public const string Diamonds = "VCDIA";

        /// <summary>Book state per game ID, as play/get-game-states returns it.</summary>
        public readonly Dictionary<string, JObject> BookStates = new Dictionary<string, JObject>();
        public readonly Dictionary<string, int> Balance = new Dictionary<string, int>();
        /// <summary>Uploaded files by full device path.</summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        /// <summary>Each play/play-data body received.</summary>
        public readonly List<JObject> PlayData = new List<JObject>();
        /// <summary>Each game/dedult item bought, by title.</summary>
        public readonly List<string> BoughtItems = new List<string>();
        /// <summary>Finished count per "gameId/chapterId".</summary>
        public readonly Dictionary<string, int> FinishedChapters = new Dictionary<string, int>();
        public readonly List<JObject> Logins = new List<JObject>();
        /// <summary>Every request as (route, body).</summary>
        public readonly List<KeyValuePair<string, string>> Requests = new List<KeyValuePair<string, string>>();

        public string Handle(string route, string bodyJson)
        {
            Requests.Add(new KeyValuePair<string, string>(route, bodyJson));
            try
            {
                return Answer(route.Trim(), bodyJson);
            }
            catch (Exception e) when (e is JsonException || e is InvalidCastException || e is NullReferenceException || e is ArgumentException)
            {
                return Reply(400, "bad request: " + e.Message, null, route);
            }
        }

        private string Answer(string route, string bodyJson)
        {
            var body = string.IsNullOrEmpty(bodyJson) ? new JObject() : JObject.Parse(bodyJson);
            var gameId = (string)body["gameId"];
            var chapterId = (string)body["chapterId"];
            if (string.IsNullOrEmpty(gameId) && (route.StartsWith("play/") || route == "game/premium"))
            {
                return Reply(400, "gameId missing", null, route);
            }
            switch (route)
            {
                case "oauth/login-by-openid":
                    Logins.Add(body);
                    return Reply(0, "ok", new JObject { { "userid", body["userid"] } }, route);
                case "play/game-play":
                    Unlock(GetOrCreateState(gameId), chapterId);
                    Touch(BookStates[gameId]);
                    return Reply(0, "ok", new JObject(), route);
                case "play/chapter-restart":
                    ((JObject)GetOrCreateState(gameId)["chapters"]).Remove(chapterId);
                    Touch(BookStates[gameId]);
                    return Reply(0, "ok", new JObject(), route);
                case "play/chapter-finished":
                    int finished;
                    FinishedChapters.TryGetValue(gameId + "/" + chapterId, out finished);
                    FinishedChapters[gameId + "/" + chapterId] = finished + 1;
                    return Reply(0, "ok", new JObject(), route);
                case "play/get-game-states":
                    JObject state;
                    return Reply(0, "ok", BookStates.TryGetValue(gameId, out state) ? new JObject { { "bookState", state.DeepClone() } } : new JObject(), route);
                case "play/save-game-states":
                    return SaveBookState(gameId, JObject.Parse((string)body["state"]), route);
                case "play/save-chapter-states":
                    return SaveChapterState(gameId, chapterId, JObject.Parse((string)body["state"]), route);
                case "game/premium":
                    return BuyPremiumOption(body, route);
                case "play/play-data":
                    PlayData.Add(body);
                    if (BookStates.ContainsKey(gameId))
                    {
                        BookStates[gameId]["playTime"] = (int)BookStates[gameId]["playTime"] + (int)body["playTime"];
                    }
                    return Reply(0, "ok", new JObject(), route);
                case "game/dedult":
                    if (!TryPay((int?)body["keyPrice"], Keys) && !TryPay((int?)body["diaPrice"], Diamonds))
                    {
                        return Reply(402, "not paid: insufficient balance", null, route);
                    }
                    BoughtItems.Add((string)body["title"]);
                    return Reply(0, "ok", new JObject { { "title", body["title"] }, { "balance", JObject.FromObject(Balance) } }, route);
                default:
                    return Reply(404, "unknown route " + route, null, route);
            }
        }

        public static string Reply(int code, string msg, JObject data, string route)
        {
            var reply = new JObject { { "code", code }, { "msg", msg } };
            if (data != null)
            {
                reply.Add("data", data);
            }
            reply.Add("requestUrl", route);
            return reply.ToString(Formatting.None);
        }

        private JObject GetOrCreateState(string gameId)
        {
            JObject state;
            if (!BookStates.TryGetValue(gameId, out state))
            {
                state = new JObject
                {
                    { "gameId", gameId }, { "savedEntityId", gameId }, { "timestamp", 0L }, { "chapters", new JObject() },
                    { "purchasedPremiumOptions", new JArray() }, { "unLockChapters", new JArray() }, { "playTime", 0 },
                };
                BookStates[gameId] = state;
            }
            return state;
        }

        /// <summary>A newer timestamp (Unix ms) for the state; the reply carries it.</summary>
        private static long Touch(JObject state)
        {
            var timestamp = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), (long)state["timestamp"] + 1);
            state["timestamp"] = timestamp;
            return timestamp;
        }

        private static void Unlock(JObject state, string chapterId)
        {
            var unlocked = (JArray)state["unLockChapters"];
            if (!string.IsNullOrEmpty(chapterId) && !unlocked.Any(t => (string)t == chapterId))
            {
                unlocked.Add(chapterId);
            }
        }

        /// <summary>Takes every field of the sent state except the chapters, which are saved one by one.</summary>
        private string SaveBookState(string gameId, JObject sent, string route)
        {
            var state = GetOrCreateState(gameId);
            foreach (var field in sent)
            {
                if (field.Key != "chapters" && field.Key != "timestamp")
                {
                    state[field.Key] = field.Value.DeepClone();
                }
            }
            return Reply(0, "ok", new JObject { { "timestamp", Touch(state) } }, route);
        }

        private string SaveChapterState(string gameId, string chapterId, JObject sent, string route)
        {
            var state = GetOrCreateState(gameId);
            state["chapters"][chapterId] = sent;
            Unlock(state, chapterId);
            return Reply(0, "ok", new JObject { { "timestamp", Touch(state) } }, route);
        }

        /// <summary>An option bought before is not charged again; otherwise it is paid with the first of its
        /// two prices that the balance covers.</summary>
        private string BuyPremiumOption(JObject body, string route)
        {
            var state = GetOrCreateState((string)body["gameId"]);
            var optionId = (string)body["optionType"];
            var purchased = (JArray)state["purchasedPremiumOptions"];
            var data = new JObject { { "optionId", optionId } };
            if (purchased.Any(t => (string)t == optionId))
            {
                data.Add("alreadyPurchased", true);
                return Reply(0, "ok", data, route);
            }
            if (!TryPay((int?)body["cost"], (string)body["currency"]) && !TryPay((int?)body["cost1"], (string)body["currency1"]))
            {
                return Reply(402, "not paid: insufficient balance", null, route);
            }
            purchased.Add(optionId);
            Touch(state);
            data.Add("balance", JObject.FromObject(Balance));
            return Reply(0, "ok", data, route);
        }

        private bool TryPay(int? price, string currency)
        {
            int balance;
            if (price == null || price <= 0 || string.IsNullOrEmpty(currency) || !Balance.TryGetValue(currency, out balance) || balance < price)
            {
                return false;
            }
            Balance[currency] = balance - price.Value;
            return true;
        }
    }
}
