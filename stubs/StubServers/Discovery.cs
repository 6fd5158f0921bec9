// Stands in for the discovery server (IXRIRIX.Common's DefaultDiscoveryService, EncryptedDefaultDiscoveryServiceWithFallback):
// POST DiscoveryUrlString {lookup, product, version} -> {ok, data:{brand_url}}, then GET brand_url -> the code's branding.
// Access codes and their branding come from stubs/data/discovery.json. Branding is served as plain JSON (the code's fallback).
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServers
{
    public static class Discovery
    {
        public const string Host = "discovery.ixririx.com";

        public static void Map(WebApplication app, string dataDir)
        {
            var codes = new Dictionary<string, JsonObject>(
                JsonSerializer.Deserialize<Dictionary<string, JsonObject>>(File.ReadAllText(Path.Combine(dataDir, "discovery.json"))),
                StringComparer.OrdinalIgnoreCase);
            var host = app.MapGroup("").RequireHost(Host);

            host.MapPost("/discovery", (DiscoveryRequest req, HttpRequest http) =>
                req?.Lookup != null && codes.ContainsKey(req.Lookup)
                    ? Results.Json(new { ok = true, data = new { brand_url = $"{http.Scheme}://{http.Host}/branding/{Uri.EscapeDataString(req.Lookup)}" } })
                    : Results.Json(new { ok = false }));

            host.MapGet("/branding/{code}", (string code) =>
                codes.TryGetValue(code, out var branding) ? Results.Text(branding.ToJsonString(), "application/json") : Results.NotFound());
        }

        public class DiscoveryRequest
        {
            public string Lookup { get; set; }
        }
    }
}
