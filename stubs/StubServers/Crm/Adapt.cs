// Stands in for an Adapt server (CrmAddin.Adapt) at adapt.acme.example/api: POST domains/{domain}/logon gives a
// session id (x-adapt-sid) for a known user of that domain; with it, GET v1/contacts (by firstName, lastName, contactId,
// email, telephone: digits as written), GET v1/candidates (by Fullname, Pid, Pcode, Email, Tel: a pattern with %
// wildcards), GET v1/companies/{id}, a candidate's assignments (v1/assignments?candid=), references, education and
// previous employments, and a contact's jobs. Errors come as {ERROR_MSG}. The store comes from stubs/data/adapt.json.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Adapt
    {
        public const string Host = "adapt.acme.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "adapt.json"))).AsObject();
            var sessions = new Dictionary<string, string>();
            var gate = new object();
            IResult Error(int status, string message) => Results.Json(new JsonObject { ["ERROR_MSG"] = message }, statusCode: status);
            string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
            IEnumerable<string> Numbers(JsonNode r) => new[] { (string)r["TEL_NUMBER_FULL"] }.Concat((r["TELEPHONE"] as JsonArray ?? new JsonArray()).Select(t => (string)t["TEL_NUMBER"])).Where(n => n != null);
            bool Has(JsonNode r, string path, string value) => string.IsNullOrEmpty(value) || (path.Split('.').Aggregate(r, (n, p) => n?[p])?.ToString() ?? "").Contains(value, StringComparison.OrdinalIgnoreCase);
            // The domain whose session the request carries, or null.
            string Domain(HttpContext ctx)
            {
                lock (gate)
                    return sessions.TryGetValue(ctx.Request.Headers["x-adapt-sid"].ToString(), out var d) ? d : null;
            }
            JsonArray Store(HttpContext ctx, string name) => data["domains"][Domain(ctx)][name].AsArray();
            IResult Items(string name, IEnumerable<JsonNode> items) => Results.Json(new JsonObject { [name] = new JsonArray(items.Select(i => i.DeepClone()).ToArray()) });

            var api = app.MapGroup("/api").RequireHost(Host);
            api.MapPost("/domains/{domain}/logon", (string domain, JsonObject body) =>
            {
                if (data["domains"][domain] is not JsonObject d)
                    return Error(404, $"Unknown domain {domain}");
                if (!d["users"].AsArray().Any(u => (string)u["loginId"] == (string)body["loginId"] && (string)u["password"] == (string)body["password"]))
                    return Error(401, "Invalid login id or password");
                var sid = Guid.NewGuid().ToString("N");
                lock (gate)
                    sessions[sid] = domain;
                return Results.Json(new JsonObject { ["SID"] = sid });
            });

            var v1 = api.MapGroup("/v1").AddEndpointFilter(async (ctx, next) => Domain(ctx.HttpContext) == null ? Error(401, "Session expired") : await next(ctx));
            v1.MapGet("/contacts", (HttpContext ctx, string firstName, string lastName, string contactId, string email, string telephone) =>
                Items("contacts", Store(ctx, "contacts").Where(c => (contactId == null || (string)c["id"] == contactId)
                    && Has(c, "PERSON_GEN.FIRST_NAMES", firstName) && Has(c, "PERSON_GEN.LAST_NAME", lastName)
                    && (email == null || string.Equals((string)c["EMAIL"], email, StringComparison.OrdinalIgnoreCase))
                    && (telephone == null || Numbers(c).Any(n => Digits(n) == Digits(telephone))))));
            v1.MapGet("/candidates", (HttpContext ctx, string Fullname, string Pid, string Pcode, string Email, string Tel) =>
            {
                var tel = Tel == null ? null : new Regex("^" + string.Join(".*", Tel.Split('%').Select(Regex.Escape)) + "$");
                return Items("candidates", Store(ctx, "candidates").Where(c => (Pid == null || (string)c["id"] == Pid)
                    && Has(c, "PERSON_GEN.NAME", Fullname) && Has(c, "ADDRESS.POSTCODE", Pcode)
                    && (Email == null || string.Equals((string)c["EMAIL"], Email, StringComparison.OrdinalIgnoreCase))
                    && (tel == null || Numbers(c).Any(tel.IsMatch))));
            });
            v1.MapGet("/companies/{id}", (HttpContext ctx, string id) =>
                Store(ctx, "companies").FirstOrDefault(c => (string)c["id"] == id) is JsonNode c ? Results.Json(c.DeepClone()) : Error(404, "No such company"));
            v1.MapGet("/assignments", (HttpContext ctx, string candid) =>
                Items("assignments", Store(ctx, "assignments").Where(a => (string)a["candid"] == candid)));
            // A candidate's or contact's records of one kind (references, educ-establishments, prev-employments, jobs).
            v1.MapGet("/{kind:regex(^(candidates|contacts)$)}/{id}/{sub}", (HttpContext ctx, string kind, string id, string sub) =>
            {
                if (!Store(ctx, kind).Any(r => (string)r["id"] == id))
                    return Error(404, "No such record");
                return Items(sub, (data["domains"][Domain(ctx)][sub] as JsonArray ?? new JsonArray()).Where(r => (string)r["owner"] == id));
            });
        }
    }
}
