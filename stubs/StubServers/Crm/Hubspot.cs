// Stands in for the HubSpot CRM API (api.hubapi.com, private-app Bearer tokens) that CrmAddin.Hubspot calls:
// account-info/v3/details, crm/v3/owners, crm/v3/pipelines/tickets, crm/v3/objects/{object} (list, archived=true lists
// nothing here, create), crm/v3/objects/{object}/search (filter groups OR-ed, filters AND-ed: CONTAINS_TOKEN with * wildcards,
// EQ, GT/GTE/LTE on numbers or dates as Unix ms, HAS_PROPERTY), crm/v3/objects/{object}/batch/read, PUT
// crm/v3/objects/calls/{id}/associations/{object}/{id}/{type} and POST crm/v4/associations/{from}/{to}/batch/read.
// Tokens, owners and records come from stubs/data/hubspot.json; creates and associations are added to it.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Hubspot
    {
        public const string Host = "api.hubapi.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "hubspot.json"))).AsObject();
            var objects = data["objects"].AsObject();
            var associations = data["associations"].AsObject();
            var api = app.MapGroup("").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
            {
                var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
                return data["tokens"].AsArray().Any(t => "Bearer " + (string)t == auth) ? await next(ctx)
                    : Results.Json(new JsonObject { ["status"] = "error", ["message"] = "Authentication credentials not found. This API supports OAuth 2.0 authentication", ["correlationId"] = Guid.NewGuid().ToString(), ["category"] = "INVALID_AUTHENTICATION" }, statusCode: 401);
            });

            JsonArray Of(string name) => (objects[name] ??= new JsonArray()).AsArray();
            JsonNode Out(JsonNode o, IEnumerable<string> props)
            {
                var p = o["properties"].AsObject();
                var shown = new JsonObject { ["hs_object_id"] = (string)o["id"], ["createdate"] = o["createdAt"]?.DeepClone() };
                foreach (var name in props ?? p.Select(kv => kv.Key))
                    if (p[name] != null)
                        shown[name] = p[name].DeepClone();
                return new JsonObject { ["id"] = o["id"].DeepClone(), ["properties"] = shown, ["createdAt"] = o["createdAt"]?.DeepClone(), ["updatedAt"] = o["createdAt"]?.DeepClone(), ["archived"] = false };
            }
            JsonObject Page(IEnumerable<JsonNode> rows, int limit, string after, IEnumerable<string> props)
            {
                var all = rows.ToArray();
                var from = int.TryParse(after, out var a) ? a : 0;
                var page = new JsonObject { ["total"] = all.Length, ["results"] = new JsonArray(all.Skip(from).Take(limit).Select(o => Out(o, props)).ToArray()) };
                if (from + limit < all.Length)
                    page["paging"] = new JsonObject { ["next"] = new JsonObject { ["after"] = (from + limit).ToString() } };
                return page;
            }

            api.MapGet("/account-info/v3/details", () => Results.Json(new JsonObject { ["portalId"] = data["portalId"].DeepClone(), ["timeZone"] = "Europe/London", ["uiDomain"] = "app-eu1.hubspot.com" }));
            api.MapGet("/crm/v3/owners", () => Results.Json(new JsonObject { ["results"] = data["owners"].DeepClone() }));
            api.MapGet("/crm/v3/pipelines/tickets", () => Results.Json(new JsonObject { ["results"] = data["pipelines"].DeepClone() }));
            api.MapGet("/crm/v3/objects/{name}", (string name, string properties, int? limit, string after, bool? archived) =>
                Results.Json(Page(archived == true ? Array.Empty<JsonNode>() : Of(name).OrderBy(o => long.Parse((string)o["id"])), limit ?? 10, after, properties?.Split(',', StringSplitOptions.RemoveEmptyEntries))));
            api.MapPost("/crm/v3/objects/{name}/search", async (string name, HttpRequest request) =>
            {
                var body = (await JsonNode.ParseAsync(request.Body)).AsObject();
                var groups = body["filterGroups"]?.AsArray() ?? new JsonArray();
                var found = Of(name).Where(o => groups.Count == 0 || groups.Any(g => g["filters"].AsArray().All(f => Holds(o, f))));
                return Results.Json(Page(found.OrderBy(o => long.Parse((string)o["id"])), (int?)body["limit"] ?? 10, (string)body["after"], body["properties"]?.AsArray().Select(p => (string)p)));
            });
            api.MapPost("/crm/v3/objects/{name}/batch/read", async (string name, HttpRequest request) =>
            {
                var body = (await JsonNode.ParseAsync(request.Body)).AsObject();
                var ids = body["inputs"].AsArray().Select(i => (string)i["id"]).ToHashSet();
                return Results.Json(new JsonObject { ["status"] = "COMPLETE", ["results"] = new JsonArray(Of(name).Where(o => ids.Contains((string)o["id"])).Select(o => Out(o, body["properties"]?.AsArray().Select(p => (string)p))).ToArray()) });
            });
            api.MapPost("/crm/v3/objects/{name}", async (string name, HttpRequest request) =>
            {
                var properties = (await JsonNode.ParseAsync(request.Body))["properties"].AsObject();
                if (name == "contacts" && string.IsNullOrEmpty((string)properties["email"]) && string.IsNullOrEmpty((string)properties["lastname"]) && string.IsNullOrEmpty((string)properties["firstname"]))
                    return Results.Json(new JsonObject { ["status"] = "error", ["message"] = "Property values were not valid: a contact needs an email or a name", ["category"] = "VALIDATION_ERROR" }, statusCode: 400);
                var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                properties["lastmodifieddate"] = now;
                properties["hs_lastmodifieddate"] = now;
                var record = new JsonObject { ["id"] = (9000 + data["nextId"].GetValue<int>()).ToString(), ["createdAt"] = now, ["properties"] = properties.DeepClone() };
                data["nextId"] = data["nextId"].GetValue<int>() + 1;
                Of(name).Add(record);
                return Results.Json(Out(record, null), statusCode: 201);
            });
            api.MapPut("/crm/v3/objects/{name}/{id}/associations/{toName}/{toId}/{type}", (string name, string id, string toName, string toId) =>
            {
                if (!Of(name).Any(o => (string)o["id"] == id) || !Of(toName).Any(o => (string)o["id"] == toId))
                    return Results.Json(new JsonObject { ["status"] = "error", ["message"] = "One or more objects were not found", ["category"] = "OBJECT_NOT_FOUND" }, statusCode: 404);
                ((associations[$"{toName}/{toId}/{name}"] ??= new JsonArray()).AsArray()).Add(id);
                return Results.Json(new JsonObject { ["id"] = id });
            });
            api.MapPost("/crm/v4/associations/{from}/{to}/batch/read", async (string from, string to, HttpRequest request) =>
            {
                var body = (await JsonNode.ParseAsync(request.Body)).AsObject();
                return Results.Json(new JsonObject
                {
                    ["status"] = "COMPLETE",
                    ["results"] = new JsonArray(body["inputs"].AsArray().Select(i => (JsonNode)new JsonObject
                    {
                        ["from"] = new JsonObject { ["id"] = (string)i["id"] },
                        ["to"] = new JsonArray((associations[$"{from}/{i["id"]}/{to}"]?.AsArray() ?? new JsonArray()).Select(t => (JsonNode)new JsonObject { ["toObjectId"] = long.Parse((string)t) }).ToArray())
                    }).ToArray())
                });
            });
        }

        // Phone properties are also searchable as their national digits (hs_searchable_calculated_*).
        private static string Value(JsonNode o, string name)
        {
            var p = o["properties"];
            var source = name == "hs_searchable_calculated_phone_number" ? "phone" : name == "hs_searchable_calculated_mobile_number" ? "mobilephone" : null;
            if (source == null)
                return name == "hs_object_id" ? (string)o["id"] : p[name]?.ToString();
            var digits = Regex.Replace((string)p[source] ?? "", @"\D", "");
            return digits.StartsWith("44") ? digits.Substring(2) : digits.TrimStart('0');
        }

        private static bool Holds(JsonNode o, JsonNode filter)
        {
            var value = Value(o, (string)filter["propertyName"]);
            var wanted = filter["value"]?.ToString();
            switch ((string)filter["operator"])
            {
                case "HAS_PROPERTY":
                    return !string.IsNullOrEmpty(value);
                case "EQ":
                    return string.Equals(value, wanted, StringComparison.OrdinalIgnoreCase);
                case "GT":
                case "GTE":
                case "LTE":
                    if (value == null)
                        return false;
                    var x = DateTimeOffset.TryParse(value, out var d) ? d.ToUnixTimeMilliseconds() : long.Parse(value);
                    var y = long.Parse(wanted);
                    return (string)filter["operator"] == "GT" ? x > y : (string)filter["operator"] == "GTE" ? x >= y : x <= y;
                case "CONTAINS_TOKEN":
                    if (value == null)
                        return false;
                    var tokens = Regex.Split(value.ToLowerInvariant(), @"[\s,;()]+");
                    return wanted.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w =>
                    {
                        var core = w.Trim('*');
                        return tokens.Any(t => w.StartsWith('*') && w.EndsWith('*') ? t.Contains(core) : w.EndsWith('*') ? t.StartsWith(core) : w.StartsWith('*') ? t.EndsWith(core) : t == core);
                    });
            }
            return false;
        }
    }
}
