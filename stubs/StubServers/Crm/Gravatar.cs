// Stands in for the Gravatar avatar service (Addin.Avatar's GravatarClient): GET https://www.gravatar.com/avatar/{md5 of
// the e-mail}?d=404 -> that address's picture (PNG), or 404 when it has none. The pictures come from stubs/data/gravatar.json.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class Gravatar
    {
        public const string Host = "www.gravatar.com";

        public static void Map(WebApplication app, string dataDir)
        {
            // Gravatar addresses a picture by the MD5 of the trimmed, lower-case e-mail.
            var avatars = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "gravatar.json"))).AsArray()
                .ToDictionary(a => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(((string)a["email"]).Trim().ToLowerInvariant()))),
                    a => Convert.FromBase64String((string)a["png"]));

            app.MapGroup("").RequireHost(Host).MapGet("/avatar/{hash}", (string hash) =>
                avatars.TryGetValue(hash.ToLowerInvariant(), out var png) ? Results.File(png, "image/png") : Results.NotFound());
        }
    }
}
