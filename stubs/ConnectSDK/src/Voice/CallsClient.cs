// Stand-in for ConnectSDK.Voice.CallsClient (vendor ConnectSDK): call control over REST; a subscription (hub) delivers the
// user's call events through a websocket until it expires or is deleted.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ConnectSDK.Common;
using ConnectSDK.Voice.Exceptions;
using ConnectSDK.Voice.Models.V2.Calls;
using Newtonsoft.Json;

namespace ConnectSDK.Voice
{
    public class CallsClient
    {
        private const string Calls = "/voice/v2/calls";
        private readonly ApiConnection _connection;
        private readonly ConcurrentDictionary<string, ClientWebSocket> _sockets = new ConcurrentDictionary<string, ClientWebSocket>();

        internal CallsClient(ApiConnection connection)
        {
            _connection = connection;
        }

        private Task<T> Send<T>(HttpMethod method, string path, object body = null) =>
            _connection.Send<T>(method, Calls + path, body, e => new VoiceException(e));

        public Task<DevicesResponse> GetDevices() => Send<DevicesResponse>(HttpMethod.Get, "/devices");

        public Task<MakeCallResponse> MakeCall(MakeCallBody body) => Send<MakeCallResponse>(HttpMethod.Post, "", body);

        public Task TerminateCall(string callId) => Send<object>(HttpMethod.Delete, "/" + callId);

        public Task TransferCall(string callId, TransferCallBody body) => Send<object>(HttpMethod.Post, "/" + callId + "/transfer", body);

        public Task MergeCall(string callId, MergeCallBody body) => Send<object>(HttpMethod.Post, "/" + callId + "/merge", body);

        public async Task<Hub> CreateSubscription(Action<CallEvent> onEvent)
        {
            var hub = await Send<Hub>(HttpMethod.Post, "/subscriptions");
            var socket = new ClientWebSocket();
            socket.Options.SetRequestHeader("Authorization", "Bearer " + await _connection.TokenProvider.GetToken("connect"));
            await socket.ConnectAsync(new Uri(ApiConnection.BaseUrl.Replace("https:", "wss:") + Calls + "/subscriptions/" + hub.Id + "/events"), CancellationToken.None);
            _sockets[hub.Id] = socket;
            Task.Run(() => Receive(socket, onEvent));
            return hub;
        }

        public Task<Hub> RenewSubscription(string id) => Send<Hub>(HttpMethod.Put, "/subscriptions/" + id);

        public async Task DeleteSubscription(string id)
        {
            if (_sockets.TryRemove(id, out var socket))
                socket.Abort();
            await Send<object>(HttpMethod.Delete, "/subscriptions/" + id);
        }

        private static async Task Receive(ClientWebSocket socket, Action<CallEvent> onEvent)
        {
            var buffer = new byte[8192];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    using (var ms = new MemoryStream())
                    {
                        WebSocketReceiveResult r;
                        do
                        {
                            r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                            ms.Write(buffer, 0, r.Count);
                        } while (!r.EndOfMessage);
                        if (r.MessageType == WebSocketMessageType.Close)
                            return;
                        onEvent(JsonConvert.DeserializeObject<CallEvent>(Encoding.UTF8.GetString(ms.ToArray()), ApiConnection.Json));
                    }
                }
            }
            catch (Exception) when (socket.State != WebSocketState.Open)
            {
            }
        }
    }
}
