// Stand-in for WMI's WQL query engine (part of System.Management's stand-in): the subset LORRILIA sends.
//   SELECT * | Prop[, Prop...] FROM Class [WHERE condition]
//   condition: NOT, AND, OR, ( ), Prop IS [NOT] NULL, Prop LIKE 'pattern' (% any run, _ one character),
//              Prop =|<>|!=|<|>|<=|>= literal; literal: 'string' or "string" (\ escapes the next character),
//              a number, TRUE or FALSE. Strings compare case-insensitively; a null property matches no comparison.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Management
{
    internal sealed class WqlQuery
    {
        private static readonly Regex TOKEN = new Regex(
            @"\s*(?:'(?<s>(?:\\.|[^'\\])*)'|""(?<s>(?:\\.|[^""\\])*)""|(?<n>-?\d+(?:\.\d+)?)|(?<w>\w+)|(?<o><>|!=|<=|>=|[=<>(),*]))",
            RegexOptions.Singleline);

        private readonly List<KeyValuePair<char, string>> tokens = new List<KeyValuePair<char, string>>();
        private int position;

        public string[] Properties;
        public string ClassName;
        public Func<IDictionary<string, object>, bool> Where = values => true;

        public static WqlQuery Parse(string text)
        {
            WqlQuery query = new WqlQuery();
            int end = 0;
            for (Match match = TOKEN.Match(text); match.Success && match.Index == end && match.Length > 0; match = match.NextMatch())
            {
                foreach (char kind in "snwo")
                {
                    if (match.Groups[kind.ToString()].Success)
                    {
                        string value = match.Groups[kind.ToString()].Value;
                        query.tokens.Add(new KeyValuePair<char, string>(kind, kind == 's' ? Regex.Replace(value, @"\\(.)", "$1", RegexOptions.Singleline) : value));
                    }
                }
                end = match.Index + match.Length;
            }
            if (text.Substring(end).Trim().Length > 0)
            {
                throw new ManagementException("Invalid query");
            }

            query.Expect("SELECT");
            if (!query.Accept("*"))
            {
                List<string> properties = new List<string> { query.Word() };
                while (query.Accept(","))
                {
                    properties.Add(query.Word());
                }
                query.Properties = properties.ToArray();
            }
            query.Expect("FROM");
            query.ClassName = query.Word();
            if (query.Accept("WHERE"))
            {
                query.Where = query.Or();
            }
            if (query.position != query.tokens.Count)
            {
                throw new ManagementException("Invalid query");
            }
            return query;
        }

        private Func<IDictionary<string, object>, bool> Or()
        {
            Func<IDictionary<string, object>, bool> left = And();
            while (Accept("OR"))
            {
                Func<IDictionary<string, object>, bool> first = left, second = And();
                left = values => first(values) || second(values);
            }
            return left;
        }

        private Func<IDictionary<string, object>, bool> And()
        {
            Func<IDictionary<string, object>, bool> left = Not();
            while (Accept("AND"))
            {
                Func<IDictionary<string, object>, bool> first = left, second = Not();
                left = values => first(values) && second(values);
            }
            return left;
        }

        private Func<IDictionary<string, object>, bool> Not()
        {
            if (Accept("NOT"))
            {
                Func<IDictionary<string, object>, bool> operand = Not();
                return values => !operand(values);
            }
            if (Accept("("))
            {
                Func<IDictionary<string, object>, bool> inner = Or();
                Expect(")");
                return inner;
            }
            string property = Word();
            if (Accept("IS"))
            {
                bool not = Accept("NOT");
                Expect("NULL");
                return values => (Value(values, property) == null) != not;
            }
            if (Accept("LIKE"))
            {
                Regex pattern = new Regex("^" + Regex.Escape(Literal() as string ?? "").Replace("%", ".*").Replace("_", ".") + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return values => Value(values, property) != null && pattern.IsMatch(Convert.ToString(Value(values, property), CultureInfo.InvariantCulture));
            }
            string op = Next('o');
            object literal = Literal();
            return values =>
            {
                object value = Value(values, property);
                if (value == null)
                {
                    return false;
                }
                int compared = Compare(value, literal);
                switch (op)
                {
                    case "=": return compared == 0;
                    case "<>":
                    case "!=": return compared != 0;
                    case "<": return compared < 0;
                    case ">": return compared > 0;
                    case "<=": return compared <= 0;
                    case ">=": return compared >= 0;
                    default: throw new ManagementException("Invalid query");
                }
            };
        }

        private static object Value(IDictionary<string, object> values, string property)
        {
            object value;
            values.TryGetValue(property, out value);
            return value;
        }

        // Numbers compare as numbers; anything else by its text, ignoring case.
        private static int Compare(object value, object literal)
        {
            if (IsNumber(value) && IsNumber(literal))
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(literal, CultureInfo.InvariantCulture));
            }
            return string.Compare(Convert.ToString(value, CultureInfo.InvariantCulture), Convert.ToString(literal, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsNumber(object value)
        {
            return value is IConvertible && !(value is string) && !(value is bool);
        }

        private object Literal()
        {
            if (position < tokens.Count && tokens[position].Key == 's')
            {
                return tokens[position++].Value;
            }
            if (position < tokens.Count && tokens[position].Key == 'n')
            {
                return decimal.Parse(tokens[position++].Value, CultureInfo.InvariantCulture);
            }
            if (Accept("TRUE"))
            {
                return true;
            }
            if (Accept("FALSE"))
            {
                return false;
            }
            throw new ManagementException("Invalid query");
        }

        private string Word()
        {
            return Next('w');
        }

        private string Next(char kind)
        {
            if (position >= tokens.Count || tokens[position].Key != kind)
            {
                throw new ManagementException("Invalid query");
            }
            return tokens[position++].Value;
        }

        private bool Accept(string text)
        {
            if (position < tokens.Count && tokens[position].Key != 's' && string.Equals(tokens[position].Value, text, StringComparison.OrdinalIgnoreCase))
            {
                position++;
                return true;
            }
            return false;
        }

        private void Expect(string text)
        {
            if (!Accept(text))
            {
                throw new ManagementException("Invalid query");
            }
        }
    }
}
