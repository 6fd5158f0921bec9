using System;
using System.Collections.Specialized;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Device.CalneTo.Client.SocketDTO;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Device.CalneTo.Client
{
    // Call control and call events over the server's socket.io channel, signed in with the REST session token.
    public sealed class SocketClient : IDisposable
    {
        public enum SocketState
        {
            Connecting,
            Connected,
            Disconnected
        }

        public class CallEventArgs : EventArgs
        {
            public CallEventArgs(CallEvent callEvent, CallDto call)
            {
                CallEvent = callEvent;
                Call = call;
            }

            public CallEvent CallEvent { get; }
            public CallDto Call { get; }
        }

        private readonly ISocketIoClient _socket;
        private readonly Action<string, string> _received;
        private readonly Action<string, string> _sent;

        public SocketClient(string baseUrl, string token, Action<string, string> received = null, Action<string, string> sent = null)
        {
            _received = received;
            _sent = sent;
            _socket = SocketIoFactory.Default.CreateClient(new Uri(baseUrl), new SocketIoParams
            {
                IsWebsocketTransport = true,
                Query = new NameValueCollection { { "token", token } }
            });
            _socket.OnMessage = OnMessage;
        }

        public event EventHandler<CallEventArgs> Call;

        public SocketState State => _socket.State == WebSocketState.Open ? SocketState.Connected
            : _socket.State == WebSocketState.Connecting ? SocketState.Connecting : SocketState.Disconnected;

        public Task Connect() => _socket.Connect();

        public Task MakeCall(string phoneId, string number, string origin) =>
            Emit("make_call", new { phone_id = phoneId, number, origin });

        public Task Answer(string callId, string phoneId) => Emit("answer", new { call_id = callId, phone_id = phoneId });

        public Task Hangup(string callId) => Emit("hangup", new { call_id = callId });

        public Task TransferBlind(string callId, PreparedNumber destination) =>
            Emit("transfer_blind", new { call_id = callId, number = destination.DialString });

        public Task TransferComplete(string heldCallId, string callId) =>
            Emit("transfer_complete", new { call_id = heldCallId, consult_call_id = callId });

        private Task Emit(string name, object payload)
        {
            _sent?.Invoke(name, JsonConvert.SerializeObject(payload));
            return _socket.Emit(name, payload);
        }

        private void OnMessage(string eventName, string data, byte[] binary)
        {
            _received?.Invoke(eventName, data);
            if (eventName != "call")
                return;
            // The socket.io client hands over the event's arguments as a JSON array.
            var args = JToken.Parse(data);
            var evt = (args is JArray array ? array.First : args)?.ToObject<CallEventDto>();
            if (evt?.Call != null)
                Call?.Invoke(this, new CallEventArgs(evt.Event, evt.Call));
        }

        public void Dispose()
        {
            _socket.Dispose();
        }
    }
}
