// Stands in for the contacts of a VelnoRel phone system (CrmAddin.NsContacts, through Device.VelnoRel's RestClient): the ns-api object
// "contact" on VelnoRel.cs's server (served through VelnoRel.Objects), actions read (the user's own contacts, and with
// includeDomain=yes the domain's shared ones, tagged shared_domain), create, update and delete (by contact_id), each for the
// signed-in subscriber only. The entries come from stubs/data/velnoreldirectory.json.
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class VelnoRelDirectory
    {
        private static readonly string[] Fields = { "first_name", "last_name", "home_phone", "cell_phone", "work_phone", "email", "fax" };

        public static void Map(WebApplication app, string dataDir)
        {
            var contacts = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "velnoreldirectory.json")))["contacts"].AsArray();
            string Q(HttpRequest rq, string key) => (string)rq.Query[key] ?? (rq.HasFormContentType ? (string)rq.Form[key] : null);

            VelnoRel.Objects["contact"] = (rq, me) =>
            {
                if (Q(rq, "user") != (string)me["user"] || Q(rq, "domain") != (string)me["domain"])
                    return Task.FromResult(Results.Json(new JsonObject { ["error"] = "forbidden" }, statusCode: 403));
                var own = contacts.Where(c => (string)c["domain"] == (string)me["domain"] && (string)c["user"] == (string)me["user"]);
                var mine = own.FirstOrDefault(c => (string)c["contact_id"] == Q(rq, "contact_id"));
                switch (Q(rq, "action"))
                {
                    case "read":
                        var shared = Q(rq, "includeDomain") == "yes"
                            ? contacts.Where(c => (string)c["domain"] == (string)me["domain"] && ((string)c["tags"] ?? "").Contains("shared_domain"))
                            : Enumerable.Empty<JsonNode>();
                        return Task.FromResult(Results.Json(new JsonArray(own.Union(shared).Select(c => c.DeepClone()).ToArray())));
                    case "create":
                    case "update":
                        var c = Q(rq, "action") == "create"
                            ? new JsonObject { ["contact_id"] = Guid.NewGuid().ToString("N"), ["domain"] = (string)me["domain"], ["user"] = (string)me["user"], ["tags"] = "" }
                            : mine?.AsObject();
                        if (c == null)
                            return Task.FromResult(Results.NotFound());
                        foreach (var f in Fields)
                            c[f] = Q(rq, f) ?? "";
                        if (Q(rq, "action") == "create")
                            contacts.Add(c);
                        return Task.FromResult(Results.Json(c.DeepClone()));
                    case "delete":
                        if (mine == null)
                            return Task.FromResult(Results.NotFound());
                        contacts.Remove(mine);
                        return Task.FromResult(Results.Ok());
                    default:
                        return Task.FromResult(Results.NotFound());
                }
            };
        }
    }
}
