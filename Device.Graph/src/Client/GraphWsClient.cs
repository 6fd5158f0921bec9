using System;
using System.Net.WebSockets;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common.Logging;
using Websocket.Client;

namespace Device.Graph.Client
{
    // The call events websocket of the Teams recording bot: each message is one EventDto. No reconnection: once the
    // connection drops, IsConnected stays false and the device reconnects.
    public class GraphWsClient : IDisposable
    {
        private readonly WebsocketClient _webSocket;
        private bool _disconnected;

        public GraphWsClient(string authorization, string url, Action<string> onMessage = null)
        {
            _webSocket = new WebsocketClient(new Uri(url), () =>
            {
                var c = new ClientWebSocket();
                c.Options.SetRequestHeader("Authorization", authorization);
                return c;
            })
            {
                IsReconnectionEnabled = false
            };
            _webSocket.DisconnectionHappened.Subscribe(s => _disconnected = true);
            _webSocket.MessageReceived.Subscribe(message =>
            {
                try
                {
                    onMessage?.Invoke(message.Text);
                    MessageHandler?.Invoke(JsonConvert.DeserializeObject<EventDto>(message.Text) ?? throw new InvalidOperationException("Bad json: " + message.Text));
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
            });
        }

        public Action<EventDto> MessageHandler { get; set; }

        public bool IsConnected => !_disconnected && _webSocket.IsRunning;

        public Task Connect() => _webSocket.StartOrFail();

        public void Dispose()
        {
            _webSocket.Dispose();
        }
    }
}
