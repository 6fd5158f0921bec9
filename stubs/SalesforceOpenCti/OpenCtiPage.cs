// Stand-in for the Salesforce Open CTI softphone page (the page in the Salesforce org that talks to the add-in over the program's
// WebSocket route): it keeps the org's records and answers each request of the add-in from them, as its Open CTI calls would.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Stubs.SalesforceOpenCti
{
    public sealed class OpenCtiPage : IDisposable
    {
        public const string BaseUrl = "https://example.lightning.force.com/";
        private static readonly Dictionary<string, string> IdPrefixes = new Dictionary<string, string> { ["Account"] = "001", ["Contact"] = "003", ["Lead"] = "00Q", ["Task"] = "00T" };
        private readonly ClientWebSocket _socket = new ClientWebSocket();
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private int _next;

        // Records as the org keeps them: Id, entityApiName and the object's fields (Name or FirstName/LastName, Phone, ...).
        public readonly List<JObject> Records;

        // The records the add-in asked the page to open: (record id, edit mode).
        public readonly ConcurrentQueue<JArray> Shown = new ConcurrentQueue<JArray>();

        public OpenCtiPage(Uri url, IEnumerable<JObject> records)
        {
            Records = records.ToList();
            _socket.ConnectAsync(url, CancellationToken.None).Wait();
            Task.Run(ReceiveAsync);
        }

        // A message the page sends by itself, e.g. a click-to-dial: {"Method":"MakeCall","Number":"..."}.
        public Task Post(JObject message) => SendAsync(message);

        private async Task SendAsync(JObject message)
        {
            var bytes = Encoding.UTF8.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None));
            await _sendLock.WaitAsync();
            try
            {
                await _socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private async Task ReceiveAsync()
        {
            var buffer = new byte[64 * 1024];
            while (_socket.State == WebSocketState.Open)
            {
                var text = new StringBuilder();
                WebSocketReceiveResult r;
                do
                {
                    r = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
                }
                while (!r.EndOfMessage);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }

                var request = JObject.Parse(text.ToString());
                var result = Answer((string)request["Method"], (JArray)request["Arguments"]);
                if (result != null)
                {
                    await SendAsync(new JObject { ["Id"] = request["Id"], ["Result"] = result });
                }
            }
        }

        private JToken Answer(string method, JArray args)
        {
            lock (Records)
            {
                switch (method)
                {
                    case "Test":
                        return new JObject { ["recordId"] = "connected" };
                    case "GetBaseUrl":
                        return new JObject { ["recordId"] = BaseUrl };
                    case "Search":
                        return new JArray(Records.Where(r => Matches(r, (JObject)args[0])).Select(r => new JObject
                        {
                            ["Id"] = new JObject { ["Id"] = r["Id"], ["ContactType"] = r["entityApiName"] }.ToString(Newtonsoft.Json.Formatting.None),
                            ["ContactName"] = Name(r),
                            ["ContactType"] = r["entityApiName"],
                            ["Telephone"] = r["Phone"],
                        }));
                    case "Save":
                        return new JObject { ["recordId"] = Add((JObject)args[0].DeepClone()) };
                    case "CreatePhoneActivity":
                        var who = JObject.Parse((string)args[0]);
                        var call = (JObject)args[1];
                        return new JObject { ["recordId"] = Add(new JObject { ["entityApiName"] = "Task", ["WhoId"] = who["Id"], ["Subject"] = "Call", ["Description"] = call.ToString(Newtonsoft.Json.Formatting.None) }) };
                    case "ShowRecord":
                        Shown.Enqueue(args);
                        return null;
                    default:
                        return new JObject { ["error"] = "Unknown method " + method };
                }
            }
        }

        private string Add(JObject record)
        {
            var id = IdPrefixes[(string)record["entityApiName"]] + (++_next).ToString("D12");
            record["Id"] = id;
            Records.Add(record);
            return id;
        }

        private static string Name(JObject r) => (string)r["Name"] ?? ((string)r["FirstName"] + " " + (string)r["LastName"]).Trim();

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        // Contacts, accounts and leads by number (one phone field ending in the other's digits), else by every given name.
        private static bool Matches(JObject r, JObject search)
        {
            if ((string)r["entityApiName"] == "Task")
            {
                return false;
            }

            var digits = Digits((string)search.SelectToken("TelephoneNumber.SearchDigits"));
            if (digits.Length > 0)
            {
                return new[] { "Phone", "HomePhone", "MobilePhone" }.Select(f => Digits((string)r[f])).Any(d => d.Length > 0 && (d.EndsWith(digits) || digits.EndsWith(d)));
            }

            var names = search["Names"] as JArray;
            return names != null && names.Count > 0 && names.All(n => Name(r).IndexOf((string)n, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public void Dispose()
        {
            _socket.Abort();
            _socket.Dispose();
        }
    }
}
