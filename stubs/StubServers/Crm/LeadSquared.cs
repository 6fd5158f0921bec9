// Stands in for the LeadSquared v2 API (CrmAddin.LeadSquared) at api-us11.leadsquared.com: sign-in by access and
// secret key (Authentication.svc/UserByAccessKey.Get), lead fields, lead look-ups by phone, e-mail, quick search and id,
// the paged lead list (Leads.Get), lead creation, a lead's activities and activity creation. Every other call needs the
// x-LSQ-AccessKey/x-LSQ-SecretKey headers. Leads and activities come from stubs/data/leadsquared.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class LeadSquared
    {
        public const string Host = "api-us11.leadsquared.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "leadsquared.json"))).AsObject();
            var leads = data["leads"].AsArray();
            var activities = data["activities"].AsArray();
            var gate = new object();
            bool KeysOk(string access, string secret) => access == (string)data["accessKey"] && secret == (string)data["secretKey"];
            IResult Refused() => Results.Json(new JsonObject { ["Status"] = "Error", ["ExceptionType"] = "MXUnAuthorizedAccessException", ["ExceptionMessage"] = "Invalid access key or secret key" }, statusCode: 401);
            JsonArray Copy(IEnumerable<JsonNode> nodes) => new JsonArray(nodes.Select(n => n.DeepClone()).ToArray());
            string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

            app.MapGet("/v2/Authentication.svc/UserByAccessKey.Get", (string accessKey, string secretKey) =>
                KeysOk(accessKey, secretKey)
                    ? Results.Json(new JsonObject { ["LSQCommonServiceURLs"] = new JsonObject { ["api"] = Host, ["app"] = "run.leadsquared.com" } })
                    : Refused()).RequireHost(Host);

            var api = app.MapGroup("/v2").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                ctx.HttpContext.Request.Path.StartsWithSegments("/v2/Authentication.svc")
                || KeysOk(ctx.HttpContext.Request.Headers["x-LSQ-AccessKey"], ctx.HttpContext.Request.Headers["x-LSQ-SecretKey"])
                    ? await next(ctx) : Refused());

            api.MapGet("/LeadManagement.svc/LeadsMetaData.Get", () => Results.Json(data["fields"].DeepClone()));
            api.MapGet("/LeadManagement.svc/Leads.GetById", (string id) => { lock (gate) return Results.Json(Copy(leads.Where(l => (string)l["ProspectID"] == id))); });
            api.MapGet("/LeadManagement.svc/Leads.GetByEmailaddress", (string emailaddress) =>
            { lock (gate) return Results.Json(Copy(leads.Where(l => string.Equals((string)l["EmailAddress"], emailaddress, StringComparison.OrdinalIgnoreCase)))); });
            // A number matches any phone field of a lead that ends with its digits (or the other way round).
            api.MapGet("/LeadManagement.svc/RetrieveLeadByPhoneNumber", (string phone) =>
            {
                var d = Digits(phone);
                lock (gate)
                    return Results.Json(Copy(leads.Where(l => d.Length > 0 && l.AsObject().Where(p => p.Key == "Phone" || p.Key.StartsWith("mx_")).Select(p => Digits((string)p.Value)).Any(v => v.Length > 0 && (v.EndsWith(d) || d.EndsWith(v))))));
            });
            api.MapGet("/LeadManagement.svc/Leads.GetByQuickSearch", (string key) =>
            {
                lock (gate)
                    return Results.Json(Copy(leads.Where(l => !string.IsNullOrEmpty(key) && new[] { "FirstName", "LastName", "EmailAddress", "mx_Custom_1", "City" }
                        .Any(f => ((string)l[f] ?? "").Contains(key, StringComparison.OrdinalIgnoreCase)))));
            });
            api.MapPost("/LeadManagement.svc/Leads.Get", (JsonObject body) =>
            {
                var since = DateTime.Parse((string)body["Parameter"]["LookupValue"]);
                int page = (int)body["Paging"]["PageIndex"], size = (int)body["Paging"]["PageSize"];
                lock (gate)
                    return Results.Json(Copy(leads.Where(l => DateTime.Parse((string)l["ModifiedOn"]) > since).OrderBy(l => (string)l["CreatedOn"]).Skip((page - 1) * size).Take(size)));
            });
            api.MapPost("/LeadManagement.svc/Lead.Create", (JsonArray body) =>
            {
                lock (gate)
                {
                    var lead = new JsonObject();
                    foreach (var p in body)
                        lead[(string)p["Attribute"]] = p["Value"]?.DeepClone();
                    if (string.IsNullOrWhiteSpace((string)lead["Phone"]) && string.IsNullOrWhiteSpace((string)lead["EmailAddress"]))
                        return Results.Json(new JsonObject { ["Status"] = "Error", ["Message"] = "Phone or email is required" });
                    var id = "a" + (leads.Count + 1);
                    var now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                    lead["ProspectID"] = id;
                    lead["CreatedOn"] = now;
                    lead["ModifiedOn"] = now;
                    leads.Add(lead);
                    return Results.Json(new JsonObject { ["Status"] = "Success", ["Message"] = new JsonObject { ["Id"] = id } });
                }
            });
            api.MapGet("/ProspectActivity.svc/Retrieve", (string leadId) =>
            {
                lock (gate)
                {
                    var list = Copy(activities.Where(a => (string)a["LeadId"] == leadId));
                    return Results.Json(new JsonObject { ["RecordCount"] = list.Count, ["ProspectActivities"] = list });
                }
            });
            api.MapPost("/ProspectActivity.svc/Create", (JsonObject body) =>
            {
                lock (gate)
                {
                    if (!leads.Any(l => (string)l["ProspectID"] == (string)body["LeadId"]))
                        return Results.Json(new JsonObject { ["Status"] = "Error", ["ExceptionMessage"] = "Lead not found" }, statusCode: 404);
                    var id = "act" + (activities.Count + 1);
                    activities.Add(new JsonObject { ["LeadId"] = body["LeadId"]?.DeepClone(), ["Id"] = id, ["EventName"] = body["ActivityEvent"]?.DeepClone(), ["Type"] = "Phone", ["Note"] = body["Tombstone"]?.DeepClone(), ["CreatedOn"] = body["CreatedOn"]?.DeepClone() });
                    return Results.Json(new JsonObject { ["Status"] = "Success", ["Message"] = new JsonObject { ["Id"] = id } });
                }
            });
        }
    }
}
