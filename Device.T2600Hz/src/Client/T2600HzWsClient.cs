/*
 * Wraps a websocket connection with automatic reconnection turned off. Every incoming frame's text
 * goes first, raw, to the optional received callback and is then parsed. Frames whose action is
 * "reply" become ResponseDto and "event" frames become EventDto, and either is passed to
 * MessageHandler. Other actions and unparseable frames are dropped silently. Callers set
 * MessageHandler, call Connect, then Subscribe once per binding.
 */
using System;
using System.Net.WebSockets;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Device.T2600Hz.Client.WsDTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Websocket.Client;

namespace Device.T2600Hz.Client
{
    public class T2600HzWsClient
    {
        public const int PendingWaitTimeout = 5000;
        private readonly WebsocketClient _webSocket;

        /// <summary>
        /// The received callback runs before parsing, so it also sees frames that HandleResponse
        /// later drops.
        /// </summary>
        public T2600HzWsClient(string url, Action<string> received = null)
        {
            _webSocket = new WebsocketClient(new Uri(url))
            {
                IsReconnectionEnabled = false
            };

            _webSocket.MessageReceived
                .Subscribe(message =>
                {
                    received?.Invoke(message.Text);
                    HandleResponse(message.Text);
                });
        }

        private void HandleResponse(string messageText)
        {
            // Every exception is swallowed, including one thrown by MessageHandler, so a bad frame
            // or handler never reaches the subscription on MessageReceived.
            try
            {
                var response = JObject.Parse(messageText);
                var action = response.Value<string>("action");
                object result = null;
                switch (action)
                {
                    case "reply":
                        result = response.ToObject<ResponseDto>();
                        break;
                    case "event":
                        result = response.ToObject<EventDto>();
                        break;
                }

                // An unknown or missing action leaves result null and the frame is ignored.
                if (result == null)
                {
                    return;
                }

                MessageHandler?.Invoke(result);
            }
            catch (Exception)
            {
                // ignore
            }
        }

        public Uri Url => _webSocket.Url;

        public OnMessageDelegate MessageHandler { get; set; }

        public async Task Connect()
        {
            await _webSocket.StartOrFail();
        }

        public Task Subscribe(string token, string accountId, string binding)
        {
            // The request id is derived from the binding, e.g. binding "b1" gives "subscribe_b1",
            // so replies can be matched to the subscription that produced them.
            var data = new SubscribeRequestDto
            {
                Action = "subscribe",
                AuthToken = token,
                RequestId = "subscribe_" + binding,
                Data = new SubscribeRequestDataDto()
                {
                    AccountId = accountId,
                    Binding = binding
                }
            };

            var json = JsonConvert.SerializeObject(data);

            // Send is not awaited; the returned task completes at once and says nothing about
            // delivery or the server's reply.
            _webSocket.Send(json);

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _webSocket?.Dispose();
        }

        public Task Disconnect()
        {
            // Closes with a normal-closure status, and returns a completed task when there is no
            // socket.
            return _webSocket?.Stop(WebSocketCloseStatus.NormalClosure, "Goodbye") ?? Task.CompletedTask;
        }

        public delegate void OnMessageDelegate(object obj);
    }
}
