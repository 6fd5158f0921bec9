using System;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Device.VelnoRel.Client.DTO.Json;
using IXRIRIX.Common.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Device.VelnoRel.Client
{
    // The platform's pushed call events: a socket.io channel on the API server, subscribed with the bearer token;
    // each "call" event carries a CallDto (remove = "yes" when the call is gone).
    public sealed class SocketClient : IDisposable
    {
        private readonly ISocketIoClient _socket;
        private readonly Action<string, string> _log;

        public SocketClient(string baseUri, Action<string, string> log = null)
        {
            _log = log;
            _socket = SocketIoFactory.Default.CreateClient(new Uri(baseUri), new SocketIoParams { IsWebsocketTransport = true });
            _socket.OnMessage = OnMessage;
        }

        public event EventHandler<CallDto> Call;

        public bool IsConnected => _socket.State == WebSocketState.Open;

        public async Task Connect(string user, string domain, string accessToken)
        {
            await _socket.Connect();
            var subscribe = new { type = "call", subscriber = user, domain, bearer = accessToken };
            _log?.Invoke("subscribe", JsonConvert.SerializeObject(new { type = "call", subscriber = user, domain }));
            await _socket.Emit("subscribe", subscribe);
        }

        private void OnMessage(string eventName, string data, byte[] binary)
        {
            _log?.Invoke(eventName, data);
            if (eventName != "call")
                return;
            // The socket.io client hands over the event's arguments as a JSON array.
            var args = JToken.Parse(data);
            var call = (args is JArray array ? array.First : args)?.ToObject<CallDto>();
            if (call != null)
                Call?.Invoke(this, call);
        }

        public void Dispose()
        {
            _socket.Dispose();
        }
    }
}
