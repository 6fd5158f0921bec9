// Stands in for the Workbooks API (secure.workbooks.com) that CrmAddin.Workbooks calls, all as form posts: login.api
// (API key -> session), logout, metadata/types.api, admin/custom_fields.api and custom_record_types.api, searches of
// <controller>.api with _filter_json / _fm ("1 AND (2 OR 3)"), _sort, _start/_limit and _select_columns[], and record
// creation (PUT, fields as name[]); a new task is listed as the parent's activity. Data: stubs/data/workbooks.json.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StubServers.Crm
{
    public static class Workbooks
    {
        public const string Host = "secure.workbooks.com";
        private const string DateFormat = "ddd MMM dd HH:mm:ss UTC yyyy";
        private static readonly string[] Control = { "_ff[]", "_ft[]", "_fc[]", "lock_version[]", "id[]", "__method[]" };

        public static void Map(WebApplication app, string dataDir)
        {
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "workbooks.json"))).AsObject();
            var sessions = new Dictionary<string, string>();
            var gate = new object();
            var next = 1000;
            IResult Json(JsonNode n, int status = 200) => Results.Text(n.ToJsonString(), "application/json", statusCode: status);
            JsonNode Expired() => new JsonObject { ["success"] = false, ["failures"] = new JsonArray("Your session expired, please log in again") };

            app.MapPost("/logout", (HttpRequest r) => { lock (gate) sessions.Remove((string)r.Form["session_id"] ?? ""); return Results.Ok(); }).RequireHost(Host).DisableAntiforgery();

            app.MapMethods("/{**path}", new[] { "POST", "PUT" }, (string path, HttpRequest r) =>
            {
                var form = r.Form;
                if (!path.EndsWith(".api"))
                    return Results.NotFound();
                path = path[..^4];
                lock (gate)
                {
                    if (path == "login")
                    {
                        if (store["apiKeys"][(string)form["api_key"] ?? ""] is not JsonObject user)
                            return Json(new JsonObject { ["success"] = false, ["failure_message"] = "Invalid API key", ["failures"] = new JsonArray("Invalid API key") }, 403);
                        var login = (JsonObject)user.DeepClone();
                        login["session_id"] = Guid.NewGuid().ToString("N");
                        login["authenticity_token"] = Guid.NewGuid().ToString("N");
                        login["api_version"] = 1;
                        sessions[(string)login["session_id"]] = (string)login["authenticity_token"];
                        return Json(login);
                    }
                    if (!sessions.TryGetValue((string)form["session_id"] ?? "", out var authenticity))
                        return Json(Expired());
                    if (path == "metadata/types")
                    {
                        var names = ((string)form["class_names"] ?? "").Split(',');
                        return Json(new JsonObject { ["success"] = true, ["data"] = new JsonArray(store["metadata"].AsArray().Where(m => names.Contains((string)m["class_name"])).Select(m => m.DeepClone()).ToArray()) });
                    }
                    if (store[path] is not JsonArray records)
                        return Json(new JsonObject { ["success"] = false, ["failures"] = new JsonArray("No route matches " + path) }, 404);
                    if (r.Method == "PUT")
                        return (string)form["_authenticity_token"] != authenticity ? Json(new JsonObject { ["success"] = false, ["failures"] = new JsonArray("Invalid _authenticity_token") }) : Json(Create(store, path, form, ++next));
                    return Json(Search(records, form));
                }
            }).RequireHost(Host).DisableAntiforgery();
        }

        private static JsonObject Create(JsonObject store, string path, IFormCollection form, int id)
        {
            var rec = new JsonObject();
            foreach (var key in form.Keys.Where(k => k.EndsWith("[]") && !Control.Contains(k)))
                rec[key[..^2]] = (string)form[key];
            var now = DateTime.UtcNow.ToString(DateFormat, CultureInfo.InvariantCulture);
            rec["id"] = id;
            rec["is_deleted"] = 0;
            rec["created_at"] = now;
            rec["updated_at"] = now;
            rec["object_url"] = $"https://{Host}/{path}/{id}";
            if (rec["employer_link"] != null)
                rec["employer_name"] = (string)store["crm/organisations"].AsArray().FirstOrDefault(o => o["id"]?.ToString() == (string)rec["employer_link"])?["name"];
            store[path].AsArray().Add(rec);
            if (path == "activity/tasks")
                store["activity/activities"].AsArray().Add(new JsonObject
                {
                    ["id"] = id, ["name"] = (string)rec["name"], ["description"] = (string)rec["description"], ["scheduled_start_datetime"] = (string)rec["start_date"],
                    ["type"] = "Private::Activity::Task", ["activity_type"] = (string)rec["list"], ["parent_record_type"] = (string)rec["object_manager"],
                    ["parent_record_id"] = (string)rec["object_id"], ["object_url"] = (string)rec["object_url"],
                });
            return new JsonObject { ["success"] = true, ["affected_objects"] = new JsonArray(rec.DeepClone()) };
        }

        private static JsonObject Search(JsonArray records, IFormCollection form)
        {
            var filters = JsonNode.Parse((string)form["_filter_json"] ?? "[]").AsArray().Select(f => f.AsArray()).ToArray();
            var mode = (string)form["_fm"];
            var expression = string.IsNullOrEmpty(mode) || mode == "AND" || mode == "OR"
                ? string.Join(" " + (mode ?? "AND") + " ", Enumerable.Range(1, filters.Length))
                : mode;
            var found = records.Where(rec => filters.Length == 0 || Evaluate(expression, i => Test(rec, filters[i - 1])));
            if ((string)form["_sort"] is string sort)
                found = form["_dir"] == "DESC" ? found.OrderByDescending(x => Key(x[sort])) : found.OrderBy(x => Key(x[sort]));
            var all = found.ToArray();
            var start = int.TryParse(form["_start"], out var s) ? s : 0;
            var limit = int.TryParse(form["_limit"], out var l) ? l : 100;
            var columns = form["_select_columns[]"].ToArray();
            var page = all.Skip(start).Take(limit).Select(rec => columns.Length == 0 ? rec.DeepClone() : new JsonObject(rec.AsObject()
                .Where(p => columns.Contains(p.Key) || p.Key == "id").Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone()))));
            return new JsonObject { ["success"] = true, ["total"] = all.Length, ["data"] = new JsonArray(page.ToArray()) };
        }

        private static string Key(JsonNode n) => n == null ? "" : TryDate(n.ToString(), out var d) ? d.ToString("o") : n.ToString();

        private static bool TryDate(string s, out DateTime d) =>
            DateTime.TryParseExact(s, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out d);

        // One [field, op, criteria] filter: eq, ne, ct (contains), bg (begins with), ge/le (dates or numbers).
        private static bool Test(JsonNode rec, JsonArray f)
        {
            var value = rec[(string)f[0]]?.ToString() ?? "";
            var criteria = f[2]?.ToString() ?? "";
            if (value is "true" or "false")
                value = value == "true" ? "1" : "0";
            int Compare() => TryDate(value, out var a) && TryDate(criteria, out var b) ? a.CompareTo(b)
                : double.TryParse(value, out var x) && double.TryParse(criteria, out var y) ? x.CompareTo(y) : string.CompareOrdinal(value, criteria);
            return (string)f[1] switch
            {
                "eq" => string.Equals(value, criteria, StringComparison.OrdinalIgnoreCase),
                "ne" => !string.Equals(value, criteria, StringComparison.OrdinalIgnoreCase),
                "ct" => value.Contains(criteria, StringComparison.OrdinalIgnoreCase),
                "bg" => value.StartsWith(criteria, StringComparison.OrdinalIgnoreCase),
                "ge" => Compare() >= 0,
                "le" => Compare() <= 0,
                _ => false,
            };
        }

        // The _fm match expression: filter numbers joined by AND/OR with parentheses.
        private static bool Evaluate(string expression, Func<int, bool> test)
        {
            var tokens = Regex.Matches(expression, @"\d+|AND|OR|\(|\)").Select(m => m.Value).ToList();
            var pos = 0;
            bool Or()
            {
                var v = And();
                while (pos < tokens.Count && tokens[pos] == "OR") { pos++; v = And() | v; }
                return v;
            }
            bool And()
            {
                var v = Atom();
                while (pos < tokens.Count && tokens[pos] == "AND") { pos++; v = Atom() & v; }
                return v;
            }
            bool Atom()
            {
                var t = tokens[pos++];
                if (t != "(")
                    return test(int.Parse(t));
                var v = Or();
                pos++;
                return v;
            }
            return tokens.Count == 0 || Or();
        }
    }
}
