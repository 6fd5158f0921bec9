// Stands in for the Property CRM call API (CrmAddin.PropertyCrm) at its API address: POST /api/index.php?r=callapi/
// {gettoken, search, getcontact, addcontact} with {Token, Data}; a token is issued for the right firm code and every
// other call needs it. Answers {AcknowledgeType, Message, TechnicalMessage, Data:{IsSuccess, Token, Records}}. Clients
// come from stubs/data/propertycrm.json; added clients join that store.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class PropertyCrm
    {
        public const string Host = "api.propertycrm.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "propertycrm.json"))).AsObject();
            var clients = data["clients"].AsArray();
            var tokens = new HashSet<string>();
            var gate = new object();

            app.MapPost("/api/index.php", (string r, JsonObject body) =>
            {
                var d = body["Data"]?.AsObject() ?? new JsonObject();
                lock (gate)
                {
                    if (r == "callapi/gettoken")
                    {
                        if ((string)d["id"] != (string)data["firmId"])
                            return Error("Invalid firm code", "Login failed");
                        var token = Guid.NewGuid().ToString("N");
                        tokens.Add(token);
                        return Ok(new JsonObject { ["IsSuccess"] = true, ["Token"] = token });
                    }
                    if (!tokens.Contains((string)body["Token"] ?? "") || (string)d["firmid"] != (string)data["firmId"])
                        return Error("Token expired", "Invalid token");
                    switch (r)
                    {
                        case "callapi/search":
                            var digits = Digits((string)d["E164PhoneNumber"]);
                            var email = (string)d["EmailAddress"];
                            var names = (d["Names"]?.AsArray() ?? new JsonArray()).Select(n => (string)n).Where(n => !string.IsNullOrWhiteSpace(n)).ToArray();
                            var hits = clients.Where(c => (digits == "" || Digits((string)c["Mobile"]) == digits)
                                && (string.IsNullOrEmpty(email) || string.Equals((string)c["HEmail"], email, StringComparison.OrdinalIgnoreCase))
                                && names.All(n => ((string)c["Name"]).Contains(n, StringComparison.OrdinalIgnoreCase)))
                                .Skip((int?)d["Offset"] ?? 0).Take((int?)d["Limit"] ?? 10).Select(c => c.DeepClone()).ToArray();
                            return hits.Length == 0 ? Error("No records found", "No records found") : Ok(new JsonObject { ["IsSuccess"] = true, ["Records"] = new JsonArray(hits) });
                        case "callapi/getcontact":
                            var client = clients.FirstOrDefault(c => (string)c["ClientID"] == (string)d["ClientID"]);
                            return client == null ? Error("No records found", "No records found") : Ok(new JsonObject { ["IsSuccess"] = true, ["Records"] = client.DeepClone() });
                        case "callapi/addcontact":
                            var id = (clients.Max(c => int.Parse((string)c["ClientID"])) + 1).ToString();
                            clients.Add(new JsonObject
                            {
                                ["ClientID"] = id,
                                ["Name"] = $"{d["Forename"]} {d["Surname"]}",
                                ["Forename"] = d["Forename"]?.DeepClone(),
                                ["Surname"] = d["Surname"]?.DeepClone(),
                                ["HEmail"] = d["EmailAddress"]?.DeepClone(),
                                ["Mobile"] = d["E164PhoneNumber"]?.DeepClone(),
                                ["Clientttypes"] = (string)d["ContactTypes"]?[0] ?? "0"
                            });
                            return Ok(new JsonObject { ["IsSuccess"] = true, ["ClientID"] = id });
                        default:
                            return Results.NotFound();
                    }
                }
            }).RequireHost(Host);
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        private static IResult Ok(JsonObject d) => Results.Json(new JsonObject { ["AcknowledgeType"] = "success", ["Data"] = d });

        private static IResult Error(string technical, string message) =>
            Results.Json(new JsonObject { ["AcknowledgeType"] = "error", ["Message"] = message, ["TechnicalMessage"] = technical, ["Data"] = new JsonObject { ["IsSuccess"] = false } });
    }
}
