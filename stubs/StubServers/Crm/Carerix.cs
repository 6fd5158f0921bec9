// Stands in for the Carerix REST API (https://api.carerix.com/, Basic auth "<system name>:<access token>", XML bodies)
// that CrmAddin.Carerix calls: GET /{Entity}?qualifier=...&start&count&show...[&norestrict=true] filters a store
// with the qualifier language the add-in writes (and/or, parentheses, like with * wildcards, ==, =, >, (NSCalendarDate)
// dates; a path such as toContact.userID walks into the linked record) -> <array>; GET /{Entity}/{id}; GET
// /CRDataNode/list-by?type=; POST /{Entity} stores a record -> the record with its new id; PUT /CRCompany/{id} links
// users to the company. Logins and records (users, companies, candidates, to-dos, vacancies, jobs, data nodes) come from
// stubs/data/carerix.xml; a refused login answers 401.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace StubServers.Crm
{
    public static class Carerix
    {
        public const string Host = "api.carerix.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = XDocument.Load(Path.Combine(dataDir, "carerix.xml")).Root;
            var sync = new object();
            app.MapGet("/CRDataNode/list-by", (HttpRequest request) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                lock (sync)
                    return Xml(new XElement("array", data.Elements("CRDataNode").Where(n => (string)n.Element("type") == request.Query["type"]).Select(n => new XElement(n))));
            }).RequireHost(Host);
            app.MapGet("/{entity}", (HttpRequest request, string entity) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                var start = int.Parse(request.Query["start"].FirstOrDefault() ?? "0");
                var count = int.Parse(request.Query["count"].FirstOrDefault() ?? "100");
                var qualifier = request.Query["qualifier"].FirstOrDefault() ?? "";
                lock (sync)
                {
                    var found = data.Elements(entity)
                        .Where(r => request.Query["norestrict"] == "true" || (string)r.Element("deleted") != "1")
                        .Where(r => qualifier.Trim() == "" || new Qualifier(qualifier).Matches(r))
                        .OrderBy(r => (int)r.Attribute("id"));
                    return Xml(new XElement("array", found.Skip(start).Take(count).Select(r => Show(r, request.Query["show"]))));
                }
            }).RequireHost(Host);
            app.MapGet("/{entity}/{id}", (HttpRequest request, string entity, string id) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                lock (sync)
                {
                    var record = data.Elements(entity).FirstOrDefault(r => (string)r.Attribute("id") == id);
                    return record == null ? Error(404, "EORecordNotFound", $"No {entity} with id {id}") : Xml(Show(record, request.Query["show"]));
                }
            }).RequireHost(Host);
            app.MapPost("/{entity}", async (HttpRequest request, string entity) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                var record = XElement.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                lock (sync)
                {
                    var now = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    record.SetAttributeValue("id", data.Elements().Select(e => (int?)e.Attribute("id") ?? 0).DefaultIfEmpty(0).Max() + 1);
                    record.SetElementValue("creationDate", now);
                    record.SetElementValue("modificationDate", now);
                    record.SetElementValue("deleted", "0");
                    // A to-do's date is its start time.
                    if (record.Element("startTime") != null && record.Element("startDate") == null)
                        record.SetElementValue("startDate", DateTime.Parse((string)record.Element("startTime"), CultureInfo.InvariantCulture).ToString("s"));
                    data.Add(record);
                    return Xml(new XElement(record));
                }
            }).RequireHost(Host);
            app.MapPut("/CRCompany/{id}", async (HttpRequest request, string id) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                var change = XElement.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                lock (sync)
                {
                    var company = data.Elements("CRCompany").FirstOrDefault(r => (string)r.Attribute("id") == id);
                    if (company == null)
                        return Error(404, "EORecordNotFound", $"No CRCompany with id {id}");
                    foreach (var userId in change.Descendants("toUser").Select(t => (string)t.Element("CRUser")?.Attribute("id")))
                    {
                        var user = data.Elements("CRUser").FirstOrDefault(u => (string)u.Attribute("id") == userId);
                        user?.SetElementValue("toCompany", null);
                        user?.Add(new XElement("toCompany", new XElement("CRCompany", new XAttribute("id", id), new XElement("name", (string)company.Element("name")))));
                    }
                    return Xml(new XElement(company));
                }
            }).RequireHost(Host);
        }

        private static bool Authorized(XElement data, HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic "))
                return false;
            var login = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
            return data.Elements("login").Any(l => (string)l.Attribute("system") + ":" + (string)l.Attribute("token") == login);
        }

        private static IResult Refused() => Error(401, "AuthenticationException", "Invalid system name or access token");

        private static IResult Error(int status, string name, string reason) =>
            Results.Content(new XElement("NSException", new XElement("name", name), new XElement("reason", reason)).ToString(), "text/xml", Encoding.UTF8, status);

        private static IResult Xml(XElement xml) => Results.Content(xml.ToString(), "text/xml", Encoding.UTF8);

        // The record with only the fields that "show" names (by their first step), and its id.
        private static XElement Show(XElement record, IEnumerable<string> show)
        {
            var names = show.Select(s => s.Split('.')[0]).ToHashSet();
            return new XElement(record.Name, record.Attributes(), record.Elements().Where(e => names.Count == 0 || names.Contains(e.Name.LocalName)).Select(e => new XElement(e)));
        }

        // Values a path names: each step is a child element; inside a link (<toContact><CRUser id="5">) a step goes into
        // the linked record, and a step "...ID" that is no element there is the linked record's id.
        private static IEnumerable<string> Values(XElement record, string path)
        {
            IEnumerable<XElement> nodes = new[] { record };
            var steps = path.Split('.');
            for (var i = 0; i < steps.Length; i++)
            {
                var step = steps[i];
                var next = nodes.SelectMany(n => n.Elements(step).Concat(n.Elements().Where(c => char.IsUpper(c.Name.LocalName[0])).SelectMany(c => c.Elements(step)))).ToList();
                if (next.Count == 0 && i == steps.Length - 1 && step.EndsWith("ID"))
                    return nodes.SelectMany(n => n.Elements().Where(c => char.IsUpper(c.Name.LocalName[0]))).Select(c => (string)c.Attribute("id"));
                nodes = next;
            }
            return nodes.Select(n => n.HasElements ? n.Elements().FirstOrDefault()?.Value : n.Value);
        }

        // The add-in's qualifier language: a or-list of and-lists of comparisons or bracketed qualifiers.
        private class Qualifier
        {
            private readonly List<string> _tokens;
            private int _at;

            public Qualifier(string text)
            {
                _tokens = Regex.Matches(text, @"\(NSCalendarDate\)'(?:[^'\\]|\\.)*'|'(?:[^'\\]|\\.)*'|==|[=<>]=?|[()]|[^\s()=<>']+").Select(m => m.Value).ToList();
            }

            public bool Matches(XElement record)
            {
                _at = 0;
                return Or(record);
            }

            private bool Or(XElement record)
            {
                var result = And(record);
                while (_at < _tokens.Count && _tokens[_at].Equals("or", StringComparison.OrdinalIgnoreCase))
                {
                    _at++;
                    result = And(record) | result;
                }
                return result;
            }

            private bool And(XElement record)
            {
                var result = Term(record);
                while (_at < _tokens.Count && _tokens[_at].Equals("and", StringComparison.OrdinalIgnoreCase))
                {
                    _at++;
                    result = Term(record) & result;
                }
                return result;
            }

            private bool Term(XElement record)
            {
                if (_tokens[_at] == "(")
                {
                    _at++;
                    var inner = Or(record);
                    _at++;
                    return inner;
                }
                var path = _tokens[_at++];
                var op = _tokens[_at++];
                var literal = _tokens[_at++];
                var isDate = literal.StartsWith("(NSCalendarDate)");
                var value = Regex.Replace(Regex.Replace(literal, @"^\(NSCalendarDate\)", ""), @"^'(.*)'$", "$1", RegexOptions.Singleline).Replace("\\'", "'").Replace("\\\\", "\\");
                return Values(record, path).Where(v => v != null).Any(v => Compare(v, op.ToLowerInvariant(), value, isDate));
            }

            private static bool Compare(string actual, string op, string wanted, bool isDate)
            {
                if (op == "like")
                    return Regex.IsMatch(actual, "^" + string.Join(".*", wanted.Split('*').Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                int order;
                if (isDate)
                    // Stored dates are Amsterdam time (UTC+1), the qualifier's are UTC.
                    order = DateTime.Parse(actual, CultureInfo.InvariantCulture).AddHours(-1).CompareTo(DateTime.Parse(wanted.Replace(" +0000", ""), CultureInfo.InvariantCulture));
                else
                    order = decimal.TryParse(actual, NumberStyles.Any, CultureInfo.InvariantCulture, out var a) && decimal.TryParse(wanted, NumberStyles.Any, CultureInfo.InvariantCulture, out var b) ? a.CompareTo(b) : string.CompareOrdinal(actual, wanted);
                return op switch { "=" or "==" => order == 0, ">" => order > 0, ">=" => order >= 0, "<" => order < 0, "<=" => order <= 0, _ => false };
            }
        }
    }
}
