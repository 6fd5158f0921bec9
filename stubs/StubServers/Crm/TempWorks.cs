// Stands in for the TempWorks REST API (api.ontempworks.com) that CrmAddin.TempWorks calls, signed in with the
// x-tw-token header (base64 "AccountSID:AuthToken"): GET /Search/{originTypeId}/Columns -> {data:[{columnName,columnId}]},
// GET /Search/Universal?searchString= -> {contacts|customers|employees:{results:{result:[...]}}} filtered by the string
// (any field containing it; numbers by their digits), POST /Search/{originTypeId} (the advanced search: rules
// {t0:5,t1:columnId,t2:[values]} match a record whose column holds one of the values, groups {t0:0 all|1 any,t2:[...]};
// rows {Id:{value},columnId:{value}} of fieldGuidsToReturn, skip/take, in store order), GET /Search/{Contacts|Customers|
// Employees}?skip=&take= (the sync's list) -> {data,totalCount}, POST|GET /{contacts|customers|employees}/{id}/messages (a
// call logged on the record, kept apart). Accounts, records and each type's columns (column name -> record property)
// come from stubs/data/tempworks.json; a wrong token gets 401.
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class TempWorks
    {
        public const string Host = "api.ontempworks.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "tempworks.json")));
            var tokens = data["accounts"].AsObject().Select(a => Convert.ToBase64String(Encoding.UTF8.GetBytes(a.Key + ":" + (string)a.Value))).ToHashSet();
            var columns = data["columns"].AsObject();
            var lists = new[] { "contacts", "customers", "employees" };
            var originTypes = new Dictionary<int, string> { [1] = "employees", [2] = "customers", [3] = "contacts" };
            var messages = new JsonArray();
            var root = app.MapGroup("").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                tokens.Contains(ctx.HttpContext.Request.Headers["x-tw-token"].ToString()) ? await next(ctx) : Results.Unauthorized());
            var api = root.MapGroup("/Search");
            JsonNode Find(string list, string id) =>
                lists.Contains(list) ? data[list].AsArray().FirstOrDefault(r => (string)r[list.TrimEnd('s') + "Id"] == id) : null;

            api.MapGet("/{typeId:int}/Columns", (int typeId) =>
            {
                var names = columns[typeId.ToString()]?.AsObject().Select(c => c.Key).ToArray() ?? new string[0];
                var list = new JsonArray(names.Select(n => (JsonNode)new JsonObject { ["columnName"] = n, ["columnId"] = typeId + "-" + n }).ToArray());
                return Json(new JsonObject { ["data"] = list, ["totalCount"] = names.Length });
            });
            api.MapGet("/Universal", (string searchString) =>
            {
                var text = (searchString ?? "").Trim();
                var digits = Digits(text);
                var result = new JsonObject();
                foreach (var name in lists)
                {
                    var found = data[name].AsArray().Where(r => text.Length > 0 && r.AsObject().Any(p =>
                        ((string)p.Value ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)
                        || (digits.Length >= 6 && digits == Digits((string)p.Value))));
                    result[name] = new JsonObject { ["results"] = new JsonObject { ["result"] = new JsonArray(found.Select(r => r.DeepClone()).ToArray()) } };
                }
                return Json(result);
            });
            api.MapPost("/{typeId:int}", (int typeId, JsonObject body) =>
            {
                if (!originTypes.TryGetValue(typeId, out var list))
                    return Results.NotFound();
                var properties = columns[typeId.ToString()].AsObject().ToDictionary(c => typeId + "-" + c.Key, c => (string)c.Value);
                var found = data[list].AsArray().Where(r => Matches(body["query"]["rules"], r, properties)).ToArray();
                var rows = found.Skip((int?)body["skip"] ?? 0).Take((int?)body["take"] ?? found.Length).Select(r =>
                {
                    var row = new JsonObject { ["Id"] = new JsonObject { ["value"] = r[list.TrimEnd('s') + "Id"]?.DeepClone() } };
                    foreach (var column in body["query"]["fieldGuidsToReturn"].AsArray().Select(c => (string)c))
                        row[column] = new JsonObject { ["value"] = properties.GetValueOrDefault(column) is string p ? r[p]?.DeepClone() : null };
                    return (JsonNode)row;
                });
                return Json(new JsonObject { ["data"] = new JsonArray(rows.ToArray()), ["totalCount"] = found.Length });
            });
            api.MapGet("/{list}", (string list, int skip, int take) =>
            {
                var records = lists.Contains(list.ToLowerInvariant()) ? data[list.ToLowerInvariant()].AsArray() : null;
                return records == null ? Results.NotFound()
                    : Json(new JsonObject { ["data"] = new JsonArray(records.Skip(skip).Take(take).Select(r => r.DeepClone()).ToArray()), ["totalCount"] = records.Count });
            });
            root.MapPost("/{list}/{id}/messages", (string list, string id, JsonObject message) =>
            {
                if (Find(list.ToLowerInvariant(), id) == null)
                    return Results.NotFound();
                lock (messages)
                {
                    message["id"] = messages.Count + 1;
                    message["originType"] = list.ToLowerInvariant();
                    message["originId"] = id;
                    messages.Add(message);
                    return Json(message.DeepClone());
                }
            });
            root.MapGet("/{list}/{id}/messages", (string list, string id) =>
            {
                lock (messages)
                {
                    var found = messages.Where(m => (string)m["originType"] == list.ToLowerInvariant() && (string)m["originId"] == id).ToArray();
                    return Find(list.ToLowerInvariant(), id) == null ? Results.NotFound()
                        : Json(new JsonObject { ["data"] = new JsonArray(found.Select(m => m.DeepClone()).ToArray()), ["totalCount"] = found.Length });
                }
            });
        }

        // A group {t0: 0 all / 1 any, t2: [rules or groups]}; a rule {t1: column id, t2: [values]} holds when the record's
        // column contains one of the values (case aside).
        private static bool Matches(JsonNode rule, JsonNode record, Dictionary<string, string> properties)
        {
            var parts = rule["t2"].AsArray();
            if (rule["t1"]?.GetValueKind() != System.Text.Json.JsonValueKind.String)
                return (int)rule["t0"] == 0 ? parts.All(r => Matches(r, record, properties)) : parts.Any(r => Matches(r, record, properties));
            var stored = properties.GetValueOrDefault((string)rule["t1"]) is string p ? (string)record[p] : null;
            return stored != null && parts.Any(v => stored.Contains((string)v, StringComparison.OrdinalIgnoreCase));
        }

        private static IResult Json(JsonNode node) => Results.Content(node.ToJsonString(), "application/json");

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
