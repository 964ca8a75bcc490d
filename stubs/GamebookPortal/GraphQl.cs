// Stand-in for the authoring portal (outside code): the small part of GraphQL that its endpoint reads.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GamebookPortal
{
    /// <summary>A field of a selection set: its arguments (variables filled in) and sub-selection.</summary>
    public class GraphQlField
    {
        public string Name;
        public string Alias;
        public Dictionary<string, JToken> Args = new Dictionary<string, JToken>();
        public List<GraphQlField> Selection;

        public string Arg(string name)
        {
            JToken value;
            return Args.TryGetValue(name, out value) && value.Type != JTokenType.Null ? (string)value : null;
        }

        /// <summary>Keeps only the selected fields of a value (objects, arrays of them), as GraphQL answers.</summary>
        public static JToken Project(JToken value, List<GraphQlField> selection)
        {
            // A field with no sub-selection gets its whole value, objects and arrays included,
            // where GraphQL rejects an object-typed field without a selection set; a selected
            // field the value lacks comes back null instead of failing validation.
            if (selection == null || value == null || value.Type == JTokenType.Null)
                return value == null ? JValue.CreateNull() : value.DeepClone();
            if (value is JArray)
            {
                var array = new JArray();
                foreach (var item in value) array.Add(Project(item, selection));
                return array;
            }
            var result = new JObject();
            foreach (var field in selection)
                result[field.Alias] = Project(value[field.Name], field.Selection);
            return result;
        }
    }

    /// <summary>An operation: "query" or "mutation" and its top-level selection.</summary>
    public class GraphQlOperation
    {
        public string Type;
        public List<GraphQlField> Selection;
    }

    /// <summary>Reads one operation: [query|mutation [Name] [(variable definitions)]] { fields }.</summary>
    public class GraphQlParser
    {
        /// <summary>
        /// A # comment, a block string or a number with an exponent is cut into several tokens
        /// here, whereas GraphQL skips comments and reads each of the other two as one value.
        /// </summary>
        private static readonly Regex Token = new Regex("\"(?:[^\"\\\\]|\\\\.)*\"|-?\\d+(?:\\.\\d+)?|[_A-Za-z][_0-9A-Za-z]*|[{}():!$\\[\\]=@]|\\S");
        private readonly List<string> _tokens = new List<string>();
        private readonly JObject _variables;
        private int _pos;

        public GraphQlParser(string query, JObject variables)
        {
            if (query == null) throw new FormatException("Must provide query string.");
            foreach (Match m in Token.Matches(query))
                if (m.Value != ",") _tokens.Add(m.Value);
            _variables = variables;
        }

        public GraphQlOperation Parse()
        {
            var operation = new GraphQlOperation { Type = "query" };
            if (Peek == "query" || Peek == "mutation")
            {
                operation.Type = Next();
                // Variable definitions are skipped unread, so any $variable is filled from the
                // variables object whether declared or not, and a missing one becomes null, where
                // GraphQL rejects an undeclared variable or a missing required one.
                if (Peek != "{" && Peek != "(") Next();
                if (Peek == "(")
                    while (Next() != ")") { }
            }
            operation.Selection = SelectionSet();
            if (_pos != _tokens.Count) throw new FormatException("Syntax Error: Unexpected " + Peek);
            return operation;
        }

        private string Peek { get { return _pos < _tokens.Count ? _tokens[_pos] : "<EOF>"; } }

        private string Next()
        {
            if (_pos >= _tokens.Count) throw new FormatException("Syntax Error: Unexpected <EOF>");
            return _tokens[_pos++];
        }

        private void Expect(string token)
        {
            if (Next() != token) throw new FormatException("Syntax Error: Expected " + token + ", found " + _tokens[_pos - 1]);
        }

        private List<GraphQlField> SelectionSet()
        {
            Expect("{");
            var fields = new List<GraphQlField>();
            while (Peek != "}")
            {
                var field = new GraphQlField { Name = Next() };
                field.Alias = field.Name;
                if (Peek == ":")
                {
                    Next();
                    field.Name = Next();
                }
                if (Peek == "(")
                {
                    Next();
                    while (Peek != ")")
                    {
                        var name = Next();
                        Expect(":");
                        field.Args[name] = Value();
                    }
                    Next();
                }
                if (Peek == "{") field.Selection = SelectionSet();
                fields.Add(field);
            }
            Next();
            return fields;
        }

        private JToken Value()
        {
            var token = Next();
            if (token == "$")
            {
                var name = Next();
                return _variables[name] ?? JValue.CreateNull();
            }
            if (token.StartsWith("\"") || char.IsDigit(token[0]) || token[0] == '-' || token == "true" || token == "false" || token == "null")
                return JToken.Parse(token);
            return new JValue(token);
        }
    }
}
