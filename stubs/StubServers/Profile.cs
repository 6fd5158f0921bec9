// Stands in for the profile server (ProfileServerString) that IXRIRIX.Common's PagerProvider reads:
// GET {ProfileServerString}v2.0/user/{user}/profile with Basic credentials -> that user's profile (XSI JSON, "$" values).
// Users come from stubs/data/profile-users.json. The profile never carries pager (licence) codes: licences stay refused.
using System.Text;
using System.Text.Json;

namespace StubServers
{
    public static class Profile
    {
        public const string Host = "profile.ixririx.com";

        private static readonly JsonSerializerOptions Plain = new JsonSerializerOptions();

        private static readonly string[] DetailFields = { "userId", "firstName", "lastName", "number", "extension", "emailAddress" };

        public static void Map(WebApplication app, string dataDir)
        {
            var users = JsonSerializer.Deserialize<Dictionary<string, string>[]>(File.ReadAllText(Path.Combine(dataDir, "profile-users.json")));

            app.MapGroup("").RequireHost(Host).MapGet("/v2.0/user/{user}/profile", (string user, HttpRequest http) =>
            {
                var signedIn = SignIn(users, http.Headers.Authorization.ToString());
                if (signedIn == null)
                {
                    http.HttpContext.Response.Headers.WWWAuthenticate = "Basic realm=\"profile\"";
                    return Results.Unauthorized();
                }
                if (!string.Equals(signedIn["userId"], user, StringComparison.OrdinalIgnoreCase))
                    return Results.StatusCode(403);

                var details = DetailFields.Where(signedIn.ContainsKey).ToDictionary(f => f, f => new Dictionary<string, string> { ["$"] = signedIn[f] });
                return Results.Json(new { Profile = new { details, additionalDetails = new { } } }, Plain);
            });
        }

        private static Dictionary<string, string> SignIn(Dictionary<string, string>[] users, string authorization)
        {
            if (!authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            string pair;
            try
            {
                pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            var colon = pair.IndexOf(':');
            if (colon < 0)
                return null;
            var name = pair.Substring(0, colon);
            var password = pair.Substring(colon + 1);
            return users.FirstOrDefault(u => string.Equals(u["userId"], name, StringComparison.OrdinalIgnoreCase) && u["password"] == password);
        }
    }
}
