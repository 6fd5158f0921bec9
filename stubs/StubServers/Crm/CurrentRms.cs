// Stands in for the Current RMS REST API (https://api.current-rms.com/api/v1/, headers X-SUBDOMAIN and X-AUTH-TOKEN) that
// CrmAddin.CurrentRms calls: GET custom_fields; GET members?per_page&page with the ransack groups the add-in writes
// (q[g][i][m]=or with conditions q[g][i][c][j][a][0][name]/[p]=cont/[v][0][value], q[g][i][phones_number_in][],
// q[g][i][name_cont], q[g][i][description_cont]; groups must all hold) -> {members, meta}; GET members/{id}; POST members
// and POST activities store a member or an activity. Systems (subdomain, key), custom fields and members come from
// stubs/data/current-rms.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class CurrentRms
    {
        public const string Host = "api.current-rms.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "current-rms.json"))).AsObject();
            var sync = new object();
            var members = data["members"].AsArray();
            app.MapGet("/api/v1/custom_fields", (HttpRequest request) =>
                !Authorized(data, request) ? Refused() : Results.Json(Page("custom_fields", data["custom_fields"].AsArray().ToArray(), request))).RequireHost(Host);
            app.MapGet("/api/v1/members", (HttpRequest request) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                lock (sync)
                {
                    var groups = request.Query.Where(q => q.Key.StartsWith("q[g][")).GroupBy(q => Regex.Match(q.Key, @"^q\[g\]\[(\d+)\]").Groups[1].Value);
                    return Results.Json(Page("members", members.Where(m => groups.All(g => Group(m, g.ToDictionary(q => q.Key, q => q.Value.ToArray())))).ToArray(), request));
                }
            }).RequireHost(Host);
            app.MapGet("/api/v1/members/{id}", (HttpRequest request, long id) =>
            {
                if (!Authorized(data, request))
                    return Refused();
                lock (sync)
                {
                    var member = members.FirstOrDefault(m => (long)m["id"] == id);
                    return member == null ? Results.Json(new JsonObject { ["errors"] = new JsonArray("Member not found") }, statusCode: 404) : Results.Json(new JsonObject { ["member"] = member.DeepClone() });
                }
            }).RequireHost(Host);
            app.MapPost("/api/v1/{collection}", async (HttpRequest request, string collection) =>
            {
                if (!Authorized(data, request) || collection is not ("members" or "activities"))
                    return Refused();
                var name = collection == "members" ? "member" : "activity";
                var record = (await JsonNode.ParseAsync(request.Body))[name].DeepClone().AsObject();
                lock (sync)
                {
                    var store = data[collection].AsArray();
                    record["id"] = store.Select(r => (long)r["id"]).DefaultIfEmpty(0).Max() + 1;
                    store.Add(record);
                    return Results.Json(new JsonObject { [name] = record.DeepClone() });
                }
            }).RequireHost(Host);
        }

        private static bool Authorized(JsonObject data, HttpRequest request) =>
            data["systems"].AsArray().Any(s => (string)s["subdomain"] == request.Headers["X-SUBDOMAIN"] && (string)s["key"] == request.Headers["X-AUTH-TOKEN"]);

        private static IResult Refused() => Results.Json(new JsonObject { ["errors"] = new JsonArray("Invalid API key or subdomain") }, statusCode: 401);

        private static JsonObject Page(string name, JsonNode[] rows, HttpRequest request)
        {
            var perPage = int.Parse(request.Query["per_page"].FirstOrDefault() ?? "20");
            var page = Math.Max(1, int.Parse(request.Query["page"].FirstOrDefault() ?? "1"));
            var shown = rows.Skip((page - 1) * perPage).Take(perPage).Select(r => r.DeepClone()).ToArray();
            return new JsonObject
            {
                [name] = new JsonArray(shown),
                ["meta"] = new JsonObject { ["total_row_count"] = rows.Length, ["row_count"] = shown.Length, ["page"] = page, ["per_page"] = perPage }
            };
        }

        // One ransack group: its predicates (attribute_predicate = value) or its conditions, joined by its "m" (and/or).
        private static bool Group(JsonNode member, Dictionary<string, string[]> terms)
        {
            var conditions = new List<bool>();
            foreach (var term in terms)
            {
                var predicate = Regex.Match(term.Key, @"^q\[g\]\[\d+\]\[(\w+)_(cont|in|eq)\](\[\])?$");
                if (predicate.Success)
                    conditions.Add(Test(member, predicate.Groups[1].Value, predicate.Groups[2].Value, term.Value));
            }
            foreach (var c in terms.Keys.Select(k => Regex.Match(k, @"^(q\[g\]\[\d+\]\[c\]\[\d+\])\[a\]")).Where(m => m.Success).Select(m => m.Groups[1].Value).Distinct())
                conditions.Add(Test(member, terms[c + "[a][0][name]"][0], terms[c + "[p]"][0], terms[c + "[v][0][value]"]));
            var or = terms.FirstOrDefault(t => t.Key.EndsWith("[m]")).Value?[0] == "or";
            return or ? conditions.Any(x => x) : conditions.All(x => x);
        }

        private static bool Test(JsonNode member, string attribute, string predicate, string[] wanted) =>
            Values(member, attribute).Any(v => predicate switch
            {
                "cont" => wanted.Any(w => v.Contains(w, StringComparison.OrdinalIgnoreCase)),
                // Numbers compare by their digits, whatever their format.
                "in" => wanted.Any(w => v == w || (Digits(w).Length > 0 && Digits(v).TrimStart('0').EndsWith(Digits(w).TrimStart('0')))),
                _ => wanted.Any(w => string.Equals(v, w, StringComparison.OrdinalIgnoreCase))
            });

        // An attribute such as primary_address_city or emails_address walks the member's fields (arrays item by item).
        private static IEnumerable<string> Values(JsonNode node, string attribute)
        {
            if (node is JsonArray array)
                return array.SelectMany(i => Values(i, attribute));
            if (node is not JsonObject o)
                return Enumerable.Empty<string>();
            if (o[attribute] is JsonValue v)
                return new[] { v.ToString() };
            return o.Where(p => attribute.StartsWith(p.Key + "_") && p.Value != null).SelectMany(p => Values(p.Value, attribute.Substring(p.Key.Length + 1)));
        }

        private static string Digits(string s) => Regex.Replace(s, @"\D", "");
    }
}
