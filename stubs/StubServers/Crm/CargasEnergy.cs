// Stands in for the Cargas Energy API (CrmAddin.CargasEnergy) at its instance host: POST /cargasenergy/API/{call}
// with a JSON body and the ApiKey header; answers {DataSet:{Table:[...]}} for lookups and lists, {ResponseValues:{...}}
// for creations. Customers, their phones, types and divisions come from stubs/data/cargasenergy.json; notes and new
// customers are added to that store.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class CargasEnergy
    {
        public const string Host = "crm-instance.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "cargasenergy.json"))).AsObject();
            var customers = data["customers"].AsArray();
            var notes = new JsonArray();
            var gate = new object();

            app.MapPost("/cargasenergy/API/{call}", (string call, JsonObject body, HttpRequest http) =>
            {
                if (http.Headers["ApiKey"] != (string)data["apiKey"])
                    return Results.Text("Invalid API key", statusCode: 401);
                lock (gate)
                {
                    switch (call)
                    {
                        case "CustomerLookup":
                            return Table(customers.Where(c => Matches(c, (string)body["Telephone"], (string)body["Name"], (string)body["Location"]))
                                .Select(c => new JsonObject { ["CustomerID"] = c["CustomerID"].DeepClone(), ["CustomerName"] = c["CustomerName"].DeepClone(), ["Address"] = c["Address"]?.DeepClone(), ["TelephoneNumber"] = Phones(c).FirstOrDefault() }));
                        case "GetCustomerData":
                            return Table(customers.Where(c => (string)c["CustomerID"] == (string)body["CustomerID"]).Select(c =>
                            {
                                var o = c.DeepClone().AsObject();
                                o.Remove("Phones");
                                return o;
                            }));
                        case "GetCustomerPhoneNumbers":
                            return Table(customers.Where(c => (string)c["CustomerID"] == (string)body["PartyID"]).SelectMany(c => (c["Phones"] ?? new JsonArray()).AsArray().Select(p => p.DeepClone().AsObject())));
                        case "GetCustomerTypeList":
                            return Table(data["customerTypes"].AsArray().Select(t => new JsonObject { ["CustomerType"] = t.DeepClone() }));
                        case "GetDivisionList":
                            return Table(data["divisions"].AsArray().Select(d => new JsonObject { ["Division"] = d.DeepClone() }));
                        case "CreateCustomer":
                            var id = (customers.Max(c => int.Parse((string)c["CustomerID"])) + 1).ToString();
                            customers.Add(new JsonObject
                            {
                                ["CustomerID"] = id,
                                ["CustomerName"] = $"{body["FirstName"]} {body["LastName"]}".Trim(),
                                ["FirstName"] = body["FirstName"]?.DeepClone(),
                                ["LastName"] = body["LastName"]?.DeepClone(),
                                ["EmailAddress"] = body["Email"]?.DeepClone(),
                                ["CustomerType"] = body["CustomerType"]?.DeepClone(),
                                ["Division"] = body["Division"]?.DeepClone(),
                                ["Phones"] = new JsonArray(new JsonObject { ["PhoneType"] = "Home", ["PhoneNumber"] = body["PhoneNumber"]?.DeepClone() })
                            });
                            return Results.Json(new JsonObject { ["ResponseValues"] = new JsonObject { ["CustomerID"] = id } });
                        case "CreateCustomerNote":
                            if (!customers.Any(c => (string)c["CustomerID"] == (string)body["CustomerID"]))
                                return Results.Text("Unknown customer", statusCode: 400);
                            var noteId = (notes.Count + 1).ToString();
                            body["bCustomerNoteID"] = noteId;
                            notes.Add(body.DeepClone());
                            return Results.Json(new JsonObject { ["ResponseValues"] = new JsonObject { ["bCustomerNoteID"] = noteId } });
                        default:
                            return Results.NotFound();
                    }
                }
            }).RequireHost(Host);
        }

        private static IEnumerable<string> Phones(JsonNode c) => (c["Phones"] ?? new JsonArray()).AsArray().Select(p => (string)p["PhoneNumber"]);

        private static bool Matches(JsonNode c, string tel, string name, string location)
        {
            var digits = Digits(tel);
            if (digits != "" && !Phones(c).Select(Digits).Any(p => p != "" && (p.EndsWith(digits) || digits.EndsWith(p))))
                return false;
            if (!string.IsNullOrWhiteSpace(name) && !name.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(t => ((string)c["CustomerName"] ?? "").Contains(t, StringComparison.OrdinalIgnoreCase)))
                return false;
            return string.IsNullOrWhiteSpace(location) || ((string)c["Address"] ?? "").Contains(location, StringComparison.OrdinalIgnoreCase);
        }

        // Digits without the leading trunk or international zeros.
        private static string Digits(string tel) => new string((tel ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');

        private static IResult Table(IEnumerable<JsonObject> rows) =>
            Results.Json(new JsonObject { ["DataSet"] = new JsonObject { ["Table"] = new JsonArray(rows.ToArray()) } });
    }
}
