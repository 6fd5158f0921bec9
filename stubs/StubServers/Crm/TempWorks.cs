// Stands in for the TempWorks REST API (api.ontempworks.com) that 090 CrmAddin.TempWorks calls, signed in with the
// x-tw-token header (base64 "AccountSID:AuthToken"): GET /Search/{originTypeId}/Columns -> {data:[{columnName,columnId}]},
// GET /Search/Universal?searchString= -> {contacts|customers|employees:{results:{result:[...]}}} filtered by the string
// (any field containing it; numbers by their digits). Accounts and records come from stubs/data/tempworks.json; a wrong token gets 401.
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
            var api = app.MapGroup("/Search").RequireHost(Host).AddEndpointFilter(async (ctx, next) =>
                tokens.Contains(ctx.HttpContext.Request.Headers["x-tw-token"].ToString()) ? await next(ctx) : Results.Unauthorized());

            api.MapGet("/{typeId:int}/Columns", (int typeId) =>
            {
                var names = columns[typeId.ToString()]?.AsArray().Select(n => (string)n).ToArray() ?? new string[0];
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
        }

        private static IResult Json(JsonNode node) => Results.Content(node.ToJsonString(), "application/json");

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
    }
}
