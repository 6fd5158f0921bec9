// Stands in for the VeldeDor hosted PBX (Device.VeldeDor) at the server the device is set to (veldedor.example):
// the REST JSON API (POST /rest/{service}/{method}, form fields params and auth_info): Session/login,
// Account/get_account_info, Account/get_peers_contact_list, Account/get_xdr_list; and the call control websocket (/ws):
// subscribe, get_calls_list, originate_advanced_call (click to dial), answer_call, hangup_call, transfer_call, join_calls,
// each answered by the reply with the request's cseq, while the account's calls move on through pushed call_info events.
// POST /calls (a test standing in for the network) starts or moves on a call of an account. An ended call is added to
// the account's xdr list. Accounts, extensions and earlier xdrs come from stubs/data/veldedor.json.
// Its OAuth sign-in (Device.VeldeDor's BoomProvider): the sign-in page's form (POST /oauth/authorize, the account's login and password)
// sends the browser on to the redirect URI with a code (or error=access_denied), POST /oauth/token exchanges the code for
// a signed JWT naming the account, and GET /oauth/userinfo answers the token's account and its web login and password.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServers.Crm
{
    public static class VeldeDor
    {
        public const string Host = "veldedor.example";

        public static void Map(WebApplication app, string dataDir)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "veldedor.json"))).AsObject();
            var accounts = data["accounts"].AsArray().Select(a => a.AsObject()).ToArray();
            var xdrs = data["xdrs"].AsArray();
            var sessions = new ConcurrentDictionary<string, JsonObject>();
            var sockets = new ConcurrentDictionary<WebSocket, string>();
            var calls = new ConcurrentDictionary<string, JsonObject>();
            var sync = new object();
            var sending = new SemaphoreSlim(1);
            app.UseWebSockets();

            // One send at a time (a socket takes no overlapping sends; replies and pushes interleave).
            async Task Send(WebSocket socket, JsonObject message)
            {
                await sending.WaitAsync();
                try
                {
                    if (socket.State == WebSocketState.Open)
                        await socket.SendAsync(Encoding.UTF8.GetBytes(message.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
                }
                finally
                {
                    sending.Release();
                }
            }

            IResult Fault(string code, string message) => Results.Json(new JsonObject { ["faultcode"] = code, ["faultstring"] = message }, statusCode: 500);

            async Task Push(string account, JsonObject call)
            {
                foreach (var s in sockets.Where(s => s.Value == account).ToArray())
                    await Send(s.Key, new JsonObject { ["event"] = "call_info", ["attachment"] = new JsonObject { ["call_info"] = call.DeepClone() } });
            }

            // Moves a call to a state, pushes it, and on its end files it in the xdr list.
            Task Move(JsonObject call, string state)
            {
                if (state == "connected")
                    call["connect_time"] = DateTime.UtcNow.ToString("o");
                call["state"] = state;
                if (state == "disconnected")
                {
                    calls.TryRemove((string)call["call"]["id"], out _);
                    var start = (string)call["connect_time"];
                    lock (sync)
                        xdrs.Add(new JsonObject
                        {
                            ["i_account"] = (string)call["i_account"], ["i_xdr"] = 10000 + xdrs.Count, ["CLI"] = (string)call["caller"]["id"], ["CLD"] = (string)call["callee"]["id"],
                            ["connect_time"] = start ?? DateTime.UtcNow.ToString("o"), ["disconnect_time"] = DateTime.UtcNow.ToString("o"), ["failed"] = start == null ? 1 : 0
                        });
                }
                return Push((string)call["i_account"], call);
            }

            var codes = new ConcurrentDictionary<string, JsonObject>();
            var tokens = new ConcurrentDictionary<string, JsonObject>();
            string Base64Url(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            string Jwt(JsonObject account)
            {
                var body = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(new JsonObject
                    { ["username"] = (string)account["login"], ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds() }.ToJsonString()));
                return body + "." + Base64Url(HMACSHA256.HashData(Encoding.UTF8.GetBytes("veldedor-stand-in"), Encoding.UTF8.GetBytes(body)));
            }

            var oauth = app.MapGroup("/oauth").RequireHost(Host);
            oauth.MapPost("/authorize", async (HttpRequest rq, string redirect_uri, string state) =>
            {
                var form = await rq.ReadFormAsync();
                var account = accounts.FirstOrDefault(a => (string)a["login"] == form["username"] && (string)a["password"] == form["password"]);
                var code = Guid.NewGuid().ToString("N");
                if (account != null)
                    codes[code] = account;
                var query = (account != null ? "code=" + code : "error=access_denied") + "&state=" + Uri.EscapeDataString(state ?? "");
                return Results.Redirect(redirect_uri + (redirect_uri.Contains('?') ? "&" : "?") + query);
            });
            oauth.MapPost("/token", async (HttpRequest rq) =>
            {
                var form = await rq.ReadFormAsync();
                if (form["grant_type"] != "authorization_code" || !codes.TryRemove(form["code"].ToString(), out var account))
                    return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
                var token = Jwt(account);
                tokens[token] = account;
                return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 });
            });
            oauth.MapGet("/userinfo", (HttpRequest rq) =>
            {
                var auth = (string)rq.Headers.Authorization ?? "";
                if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth[7..], out var account))
                    return Results.Json(new JsonObject { ["error"] = "invalid_token" }, statusCode: 401);
                return Results.Json(new JsonObject
                {
                    ["i_account"] = long.Parse((string)account["i_account"]), ["account_id"] = (string)account["id"],
                    ["credentials"] = new JsonObject { ["webLogin"] = (string)account["login"], ["webPassword"] = (string)account["password"] }
                });
            });

            var rest = app.MapGroup("/rest").RequireHost(Host);
            rest.MapPost("/{service}/{method}", async (HttpRequest rq, string service, string method) =>
            {
                var form = await rq.ReadFormAsync();
                var p = JsonNode.Parse(form["params"].FirstOrDefault() ?? "{}").AsObject();
                if (service == "Session" && method == "login")
                {
                    var login = accounts.FirstOrDefault(a => (string)a["login"] == (string)p["login"] && (string)a["password"] == (string)p["password"]);
                    if (login == null)
                        return Fault("Server.Session.auth_failed", "Invalid account login or password");
                    var sid = Guid.NewGuid().ToString("N");
                    sessions[sid] = login;
                    return Results.Json(new JsonObject { ["session_id"] = sid });
                }
                var auth = JsonNode.Parse(form["auth_info"].FirstOrDefault() ?? "{}");
                var account = sessions.GetValueOrDefault((string)auth["session_id"] ?? "");
                if (account == null)
                    return Fault("Server.Session.check_auth.auth_failed", "Session is not valid");
                var me = (string)account["i_account"];
                switch (service + "/" + method)
                {
                    case "Account/get_account_info":
                        var info = account.DeepClone().AsObject();
                        info.Remove("password");
                        return Results.Json(new JsonObject { ["account_info"] = info });
                    case "Account/get_peers_contact_list":
                        return Results.Json(new JsonObject
                        {
                            ["peers_contacts_list"] = new JsonArray(data["extensions"].AsArray().Where(e => (string)e["i_account"] != me).Select(e => e.DeepClone()).ToArray())
                        });
                    case "Account/get_xdr_list":
                        lock (sync)
                            return Results.Json(new JsonObject { ["xdr_list"] = new JsonArray(xdrs.Where(x => (string)x["i_account"] == me).Select(x => x.DeepClone()).ToArray()) });
                }
                return Fault("Server.Method.unknown", "Unknown method " + service + "/" + method);
            });

            app.MapGroup("").RequireHost(Host).Map("/ws", async (HttpContext http) =>
            {
                if (!http.WebSockets.IsWebSocketRequest)
                    return Results.BadRequest();
                using var socket = await http.WebSockets.AcceptWebSocketAsync();
                var buffer = new byte[16384];
                try
                {
                    while (socket.State == WebSocketState.Open)
                    {
                        var r = await socket.ReceiveAsync(buffer, CancellationToken.None);
                        if (r.CloseStatus.HasValue)
                            break;
                        var rq = JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, r.Count)).AsObject();
                        var account = sessions.GetValueOrDefault((string)rq["auth_info"]?["session_id"] ?? "");
                        var p = rq["params"]?.AsObject() ?? new JsonObject();
                        JsonObject result = null;
                        string error = null;
                        var call = calls.GetValueOrDefault((string)p["call"]?["id"] ?? "");
                        if (account == null)
                            error = "Session is not valid";
                        else if (call != null && (string)call["i_account"] != (string)account["i_account"])
                            error = "Unknown call";
                        else
                            switch ((string)rq["method"])
                            {
                                case "subscribe":
                                    sockets[socket] = (string)account["i_account"];
                                    result = new JsonObject();
                                    break;
                                case "get_calls_list":
                                    result = new JsonObject { ["calls_list"] = new JsonArray(calls.Values.Where(c => (string)c["i_account"] == (string)account["i_account"]).Select(c => c.DeepClone()).ToArray()) };
                                    break;
                                case "originate_advanced_call":
                                    var id = Guid.NewGuid().ToString("N");
                                    var placed = new JsonObject
                                    {
                                        ["i_account"] = (string)account["i_account"], ["call"] = new JsonObject { ["id"] = id, ["tag"] = "t-" + id.Substring(0, 6) }, ["type"] = "outgoing",
                                        ["state"] = "trying", ["transport_id"] = "tr-" + id.Substring(0, 6), ["caller"] = new JsonObject { ["id"] = (string)p["caller_id"] },
                                        ["callee"] = new JsonObject { ["id"] = (string)p["callee_id"] }
                                    };
                                    calls[id] = placed;
                                    result = new JsonObject { ["call"] = placed["call"].DeepClone() };
                                    _ = Task.Delay(300).ContinueWith(_ => Move(placed, "ringing"));
                                    break;
                                case "answer_call" when call != null && (string)call["state"] == "ringing" && (string)call["type"] == "incoming":
                                    result = new JsonObject();
                                    _ = Move(call, "connected");
                                    break;
                                case "hangup_call" when call != null:
                                case "transfer_call" when call != null && !string.IsNullOrEmpty((string)p["cld"]):
                                    result = new JsonObject();
                                    _ = Move(call, "disconnected");
                                    break;
                                case "join_calls" when call != null && calls.GetValueOrDefault((string)p["to_call"]?["id"] ?? "") is JsonObject other:
                                    result = new JsonObject();
                                    _ = Move(call, "disconnected");
                                    _ = Move(other, "disconnected");
                                    break;
                                default:
                                    error = "Cannot " + (string)rq["method"] + " here";
                                    break;
                            }
                        var reply = new JsonObject { ["cseq"] = (string)rq["cseq"], ["success"] = error == null ? 1 : 0, ["result"] = result };
                        if (error != null)
                            reply["error"] = new JsonObject { ["code"] = "400", ["message"] = error };
                        await Send(socket, reply);
                    }
                }
                catch (WebSocketException) { }
                sockets.TryRemove(socket, out _);
                return Results.Empty;
            });

            // A call of an account as the network moves it: {"i_account", "id", "type", "state", "caller": {...}, "callee": {...}}.
            app.MapPost("/calls", async (HttpRequest rq) =>
            {
                var evt = (await JsonNode.ParseAsync(rq.Body)).AsObject();
                var id = (string)evt["id"];
                if (!calls.TryGetValue(id, out var call))
                {
                    call = new JsonObject
                    {
                        ["i_account"] = (string)evt["i_account"], ["call"] = new JsonObject { ["id"] = id, ["tag"] = "t-" + id }, ["type"] = (string)evt["type"],
                        ["transport_id"] = "tr-" + id, ["caller"] = evt["caller"]?.DeepClone(), ["callee"] = evt["callee"]?.DeepClone()
                    };
                    calls[id] = call;
                }
                await Move(call, (string)evt["state"]);
                return Results.Ok();
            }).RequireHost(Host);
        }
    }
}
