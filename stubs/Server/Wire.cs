// Stand-in for the SyneDex server: the wire shapes the app reads (links, entities, collections, notifications) and its OData filters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SyneDexServerStandIn
{
    public static class MediaTypes
    {
        public const string Entity = "application/vnd.fendezo.entity+json";
        public const string EntityCollection = "application/vnd.fendezo.entitycollection+json";
        public const string Menu = "application/vnd.fendezo.menu+json";
        public const string Notification = "application/vnd.fendezo.notification+json";
        public const string SyncEntityBatch = "application/vnd.fendezo.syncentitybatch+json";
        public const string MobileProfile = "application/vnd.fendezo.mobileprofile+json";
        public const string LookupCollection = "application/vnd.fendezo.lookupcollection+json";
        public const string Json = "application/json";
    }

    /// <summary>A response written with the exact media type given (no charset added), as the app compares it with ==.</summary>
    public class Reply : IResult
    {
        private readonly int _status;
        private readonly string _contentType;
        private readonly byte[] _body;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public Reply(int status, string contentType, byte[] body)
        {
            _status = status;
            _contentType = contentType;
            _body = body;
        }

        public Reply(int status, string contentType, JToken body)
            : this(status, contentType, Encoding.UTF8.GetBytes(body.ToString(Formatting.None)))
        {
        }

        public int Status => _status;

        public Reply With(string header, string value)
        {
            _headers[header] = value;
            return this;
        }

        public async Task ExecuteAsync(HttpContext httpContext)
        {
            var response = httpContext.Response;
            response.StatusCode = _status;
            foreach (var header in _headers)
                response.Headers[header.Key] = header.Value;
            if (_body == null)
                return;
            response.ContentType = _contentType;
            response.ContentLength = _body.Length;
            await response.Body.WriteAsync(_body);
        }
    }

    public static class Wire
    {
        public static JObject Link(string href, string rel, string method = "GET", string type = "Detail") =>
            new JObject { ["href"] = href, ["method"] = method, ["rel"] = rel, ["type"] = type };

        /// <summary>A record's properties for the wire: everything but Id, Version and the server's own "_" marks.</summary>
        public static JObject Properties(JObject record)
        {
            var properties = new JObject();
            foreach (var property in record.Properties().Where(p => p.Name != "Id" && p.Name != "Version" && !p.Name.StartsWith("_")))
                properties[property.Name] = property.Value;
            return properties;
        }

        public static JObject Entity(string cls, JObject record, JArray links = null, JArray actions = null)
        {
            var entity = new JObject { ["class"] = cls };
            if (record["Id"] != null)
                entity["id"] = record["Id"];
            if (record["Version"] != null)
                entity["version"] = record["Version"];
            entity["properties"] = Properties(record);
            if (links != null)
                entity["links"] = links;
            if (actions != null)
                entity["actions"] = actions;
            return entity;
        }

        public static Reply Entity(JObject entity) => new Reply(200, MediaTypes.Entity, entity);

        /// <summary>A menu: one item carrying the links and actions the app looks up by relation.</summary>
        public static Reply Menu(string cls, JArray links, JArray actions = null) =>
            new Reply(200, MediaTypes.Menu, new JObject { ["items"] = new JArray(Entity(cls, new JObject(), links, actions)) });

        public static Reply Collection(string contentType, IEnumerable<JObject> items) =>
            new Reply(200, contentType, new JObject { ["items"] = new JArray(items) });

        public static JObject Notifications(string message = null, string severity = "Error")
        {
            var list = new JArray();
            if (message != null)
                list.Add(new JObject { ["Message"] = message, ["Severity"] = severity });
            return new JObject { ["Notifications"] = list };
        }

        /// <summary>A success (no notifications) or a refusal with the server's message.</summary>
        public static Reply Note(int status = 200, string message = null) =>
            new Reply(status, MediaTypes.Notification, Notifications(message));

        public static Reply Created(object resourceId, JObject body = null) =>
            new Reply(201, MediaTypes.Notification, body ?? Notifications()).With("ResourceId", Convert.ToString(resourceId, CultureInfo.InvariantCulture));

        public static JToken Get(this JObject body, string name) => body?.GetValue(name, StringComparison.OrdinalIgnoreCase);

        public static async Task<JObject> ReadJson(HttpRequest request)
        {
            var text = await new System.IO.StreamReader(request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }

        public static async Task<byte[]> ReadBytes(HttpRequest request)
        {
            using var memory = new System.IO.MemoryStream();
            await request.Body.CopyToAsync(memory);
            return memory.ToArray();
        }
    }

    /// <summary>
    /// The OData subset the app's look-ups send in $filter: eq/ne, and, or, not, parentheses,
    /// tolower/toupper, substringof(needle, haystack), strings ('' escapes a quote), numbers (42L) and names.
    /// </summary>
    public class ODataFilter
    {
        private readonly List<string> _tokens = new List<string>();
        private int _position;
        private JObject _record;

        public ODataFilter(string text)
        {
            for (var i = 0; i < text.Length;)
            {
                var c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '\'')
                {
                    var literal = new StringBuilder("'");
                    for (i++; i < text.Length; i++)
                    {
                        if (text[i] == '\'' && i + 1 < text.Length && text[i + 1] == '\'') { literal.Append('\''); i++; }
                        else if (text[i] == '\'') { i++; break; }
                        else literal.Append(text[i]);
                    }
                    _tokens.Add(literal.ToString());
                    continue;
                }
                if (c == '(' || c == ')' || c == ',') { _tokens.Add(c.ToString()); i++; continue; }
                var start = i;
                while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.' || text[i] == '-')) i++;
                if (i == start)
                    throw new FormatException("Unexpected character in $filter: " + c);
                _tokens.Add(text.Substring(start, i - start));
            }
        }

        public bool Matches(JObject record)
        {
            _record = record;
            _position = 0;
            // A filter whose result is not a boolean, such as a bare property name or a string,
            // simply matches no record here, whereas OData requires $filter to be a boolean
            // expression and refuses any other.
            var result = Truth(Or());
            if (_position != _tokens.Count)
                throw new FormatException("Unexpected text in $filter: " + _tokens[_position]);
            return result;
        }

        private string Peek => _position < _tokens.Count ? _tokens[_position] : null;

        private bool Accept(string token)
        {
            if (!string.Equals(Peek, token, StringComparison.OrdinalIgnoreCase))
                return false;
            _position++;
            return true;
        }

        private void Expect(string token)
        {
            if (!Accept(token))
                throw new FormatException($"Expected '{token}' in $filter");
        }

        private static bool Truth(object value) => value is bool b && b;

        private object Or()
        {
            var value = And();
            while (Accept("or"))
            {
                var right = And();
                value = Truth(value) || Truth(right);
            }
            return value;
        }

        private object And()
        {
            var value = Comparison();
            while (Accept("and"))
            {
                var right = Comparison();
                value = Truth(value) && Truth(right);
            }
            return value;
        }

        private object Comparison()
        {
            if (Accept("not"))
                return !Truth(Comparison());
            var left = Operand();
            if (Accept("eq"))
                return Same(left, Operand());
            if (Accept("ne"))
                return !Same(left, Operand());
            return left;
        }

        /// <summary>
        /// Both sides are compared as numbers whenever both read as decimals, so the string literal
        /// '42' equals the number 42, and a stored "042" equals 42 too; OData treats a string and a
        /// number as different types and rejects such a comparison rather than matching it.
        /// </summary>
        private static bool Same(object left, object right)
        {
            if (left == null || right == null)
                return left == null && right == null;
            if (decimal.TryParse(Convert.ToString(left, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var l) &&
                decimal.TryParse(Convert.ToString(right, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var r))
                return l == r;
            return string.Equals(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.Ordinal);
        }

        private object Operand()
        {
            var token = Peek ?? throw new FormatException("Unexpected end of $filter");
            _position++;
            if (token == "(")
            {
                var inner = Or();
                Expect(")");
                return inner;
            }
            if (token.StartsWith("'"))
                return token.Substring(1);
            if (char.IsDigit(token[0]) || token[0] == '-')
                return token.TrimEnd('L', 'l', 'M', 'm', 'D', 'd');
            if (token == "true" || token == "false")
                return token == "true";
            if (token == "null")
                return null;
            if (Accept("("))
            {
                var arguments = new List<object> { Or() };
                while (Accept(","))
                    arguments.Add(Or());
                Expect(")");
                switch (token.ToLowerInvariant())
                {
                    case "tolower": return Convert.ToString(arguments[0], CultureInfo.InvariantCulture)?.ToLowerInvariant();
                    case "toupper": return Convert.ToString(arguments[0], CultureInfo.InvariantCulture)?.ToUpperInvariant();
                    case "substringof":
                        return arguments[1] != null && Convert.ToString(arguments[1], CultureInfo.InvariantCulture)
                            .Contains(Convert.ToString(arguments[0], CultureInfo.InvariantCulture) ?? "", StringComparison.Ordinal);
                    default: throw new FormatException("Unknown function in $filter: " + token);
                }
            }
            // A name that is not a property of the record reads as null here, so "eq null" matches
            // it, and names are matched ignoring case; an OData service answers a filter on an
            // unknown property with an error, and its property names are case-sensitive.
            var value = _record.Get(token);
            return value == null || value.Type == JTokenType.Null ? null : ((JValue)value).Value;
        }
    }
}
