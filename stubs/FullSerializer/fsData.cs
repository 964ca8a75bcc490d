// Stand-in for FullSerializer's data, result and JSON types (outside code); the JSON
// tree, parser and printer are Newtonsoft.Json's.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    /// <summary>One JSON value: null, bool, number, string, list or dictionary.</summary>
    public sealed class fsData
    {
        /// <summary>
        /// Wraps a Newtonsoft token and has no public constructor or accessors, whereas
        /// FullSerializer's fsData has public constructors and members such as AsDictionary,
        /// AsString and IsNull.
        /// </summary>
        internal fsData(JToken token)
        {
            Token = token;
        }

        internal JToken Token { get; private set; }

        public override string ToString()
        {
            return fsJsonPrinter.CompressedJson(this);
        }
    }

    /// <summary>Outcome of a (de)serialization: success or failure, with messages.</summary>
    public struct fsResult
    {
        private bool _failed;
        private List<string> _messages;

        public static readonly fsResult Success = new fsResult();

        public static fsResult Fail(string message)
        {
            return new fsResult { _failed = true, _messages = new List<string> { message } };
        }

        public static fsResult Warn(string warning)
        {
            return new fsResult { _messages = new List<string> { warning } };
        }

        public static fsResult operator +(fsResult a, fsResult b)
        {
            if (b._messages == null) return a;
            var messages = new List<string>(a._messages ?? new List<string>());
            messages.AddRange(b._messages);
            return new fsResult { _failed = a._failed || b._failed, _messages = messages };
        }

        public bool Succeeded { get { return !_failed; } }

        public bool Failed { get { return _failed; } }

        public bool HasWarnings { get { return !_failed && _messages != null && _messages.Count > 0; } }

        public string FormattedMessages { get { return _messages == null ? "" : string.Join(",\n", _messages); } }

        public Exception AsException
        {
            get { return new Exception("fsResult " + (_failed ? "failed" : "has warnings") + ": " + FormattedMessages); }
        }

        /// <summary>
        /// FullSerializer also has AssertSuccess, which lets warnings pass; this stub has only this
        /// stricter form.
        /// </summary>
        public fsResult AssertSuccessWithoutWarnings()
        {
            if (_failed || HasWarnings) throw AsException;
            return this;
        }
    }

    public static class fsJsonParser
    {
        /// <summary>Throws on malformed JSON.</summary>
        public static fsData Parse(string input)
        {
            if (string.IsNullOrEmpty(input)) throw new ArgumentException("No JSON input to parse");
            using (var reader = new JsonTextReader(new StringReader(input)) { DateParseHandling = DateParseHandling.None })
            {
                var token = JToken.ReadFrom(reader);
                if (reader.Read()) throw new JsonReaderException("Unexpected content after the JSON value");
                return new fsData(token);
            }
        }
    }

    public static class fsJsonPrinter
    {
        public static string PrettyJson(fsData data)
        {
            return data.Token.ToString(Formatting.Indented);
        }

        public static string CompressedJson(fsData data)
        {
            return data.Token.ToString(Formatting.None);
        }
    }
}
