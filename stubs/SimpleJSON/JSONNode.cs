// Stand-in for SimpleJSON (outside code): JSONNode, JSONObject and JSONArray as views of a
// Newtonsoft.Json JToken, so edits through any node change the tree that ToString prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    /// <summary>A JSON value. A missing key reads as null, and a node equals null when it holds JSON null.</summary>
    public class JSONNode
    {
        internal JSONNode(JToken token)
        {
            Token = token;
        }

        internal JToken Token { get; private set; }

        public static JSONNode Parse(string aJSON)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
                return Wrap(JToken.ReadFrom(reader));
        }

        internal static JSONNode Wrap(JToken token)
        {
            if (token == null) return null;
            if (token is JObject) return new JSONObject((JObject)token);
            if (token is JArray) return new JSONArray((JArray)token);
            return new JSONNode(token);
        }

        internal static JToken Unwrap(JSONNode node)
        {
            return ReferenceEquals(node, null) ? JValue.CreateNull() : node.Token;
        }

        public virtual JSONNode this[string aKey]
        {
            get { return null; }
            // SimpleJSON's base setter ignores the write; this stub throws.
            set { throw new InvalidOperationException("Not a JSON object"); }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return null; }
            set { throw new InvalidOperationException("Not a JSON array"); }
        }

        public virtual int Count { get { return 0; } }

        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        /// <summary>The text of a string, number or bool; empty for null, objects and arrays.</summary>
        public virtual string Value
        {
            get
            {
                var value = Token as JValue;
                if (value == null || value.Value == null) return "";
                if (value.Value is bool) return (bool)value.Value ? "true" : "false";
                return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }
            set { ((JValue)Token).Value = value; }
        }

        public double AsDouble
        {
            get
            {
                double result;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
            }
        }

        public JSONObject AsObject { get { return this as JSONObject; } }

        public virtual void Add(string aKey, JSONNode aItem)
        {
            // SimpleJSON's base Add does nothing; this stub throws.
            throw new InvalidOperationException("Not a JSON object or array");
        }

        public void Add(JSONNode aItem)
        {
            Add("", aItem);
        }

        public override string ToString()
        {
            return Token.ToString(Formatting.None);
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? null : new JSONNode(new JValue(s));
        }

        public static implicit operator string(JSONNode d)
        {
            // A node holding JSON null gives "" here, since the check is by reference; SimpleJSON
            // tests with its own ==, so such a node gives null.
            return ReferenceEquals(d, null) ? null : d.Value;
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONNode(new JValue(n));
        }

        public static implicit operator JSONNode(double n)
        {
            return new JSONNode(new JValue(n));
        }

        public static implicit operator JSONNode(bool b)
        {
            return new JSONNode(new JValue(b));
        }

        private static bool IsNumber(JToken token)
        {
            return token.Type == JTokenType.Integer || token.Type == JTokenType.Float;
        }

        private static bool IsNull(object o)
        {
            var node = o as JSONNode;
            return o == null || !ReferenceEquals(node, null) && node.Token.Type == JTokenType.Null;
        }

        /// <summary>Null and JSON null are equal; values compare by content; objects and arrays by identity.</summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            var other = b as JSONNode ?? new JSONNode(new JValue(b));
            if (a.Token is JContainer || other.Token is JContainer) return ReferenceEquals(a.Token, other.Token);
            if (IsNumber(a.Token) && IsNumber(other.Token)) return a.AsDouble == other.AsDouble;
            return a.Token.Type == other.Token.Type && a.Value == other.Value;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return Token.GetHashCode();
        }
    }

    public class JSONObject : JSONNode
    {
        public JSONObject() : this(new JObject())
        {
        }

        internal JSONObject(JObject token) : base(token)
        {
        }

        private JObject Object { get { return (JObject)Token; } }

        public override JSONNode this[string aKey]
        {
            // A missing key reads as null here; SimpleJSON returns a placeholder node that equals
            // null, so a chained lookup such as node["a"]["b"] throws here but not there.
            get { return Wrap(Object[aKey]); }
            set { Object[aKey] = Unwrap(value); }
        }

        public override int Count { get { return Object.Count; } }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (var property in Object.Properties()) yield return Wrap(property.Value);
            }
        }

        /// <summary>Sets the key (a new key goes last); an empty key gets a fresh one.</summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            // Here an empty key also gets a fresh key, so Add(item) on an object appends;
            // SimpleJSON makes a fresh key only for a null key and stores "" as a key.
            if (string.IsNullOrEmpty(aKey)) aKey = Guid.NewGuid().ToString();
            this[aKey] = aItem;
        }

        public override string Value { get { return ""; } set { } }
    }

    public class JSONArray : JSONNode
    {
        public JSONArray() : this(new JArray())
        {
        }

        internal JSONArray(JArray token) : base(token)
        {
        }

        private JArray Array { get { return (JArray)Token; } }

        public override JSONNode this[int aIndex]
        {
            // Out of range gives null here, not SimpleJSON's placeholder node.
            get { return aIndex >= 0 && aIndex < Array.Count ? Wrap(Array[aIndex]) : null; }
            set
            {
                if (aIndex >= 0 && aIndex < Array.Count) Array[aIndex] = Unwrap(value);
                else Array.Add(Unwrap(value));
            }
        }

        public override int Count { get { return Array.Count; } }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (var item in Array) yield return Wrap(item);
            }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            Array.Add(Unwrap(aItem));
        }

        public override string Value { get { return ""; } set { } }
    }
}
