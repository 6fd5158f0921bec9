/*
 * Wraps a Websocket.Client connection with automatic reconnection turned off. Every incoming
 * message updates LastReceived, goes to the optional raw-text callback, and is then parsed into a
 * CallEventDto for MessageHandler. Set MessageHandler before Connect so early events are not lost.
 * Parse errors, and exceptions thrown by MessageHandler, are swallowed, so one bad message does
 * not end the subscription. IsAlive and LastReceived let callers detect a dead or silent
 * connection themselves, since nothing here restarts it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.WebSockets;
using Device.Goto.Client.WsDTO;
using Newtonsoft.Json.Linq;
using Websocket.Client;

namespace Device.Goto.Client
{
    public class GotoWsClient
    {
        public const int PendingWaitTimeout = 5000;

        private readonly WebsocketClient _webSocket;

        /// <summary>
        /// Stays at DateTime.MinValue until Connect succeeds or a message arrives, and is kept in
        /// local time.
        /// </summary>
        public DateTime LastReceived { get; private set; } = DateTime.MinValue;

        public GotoWsClient(string url, Action<string> received = null)
        {
            // Reconnection is disabled, so after a drop IsAlive turns false and the caller must
            // create and connect a new client.
            _webSocket = new WebsocketClient(new Uri(url)) { IsReconnectionEnabled = false };
            _webSocket.MessageReceived.Subscribe(message =>
            {
                LastReceived = DateTime.Now;
                received?.Invoke(message.Text);
                // The raw callback runs first, and the typed handler runs only after it returns.
                HandleResponse(message.Text);
            });
        }

        public Boolean IsAlive => _webSocket.IsRunning;

        private void HandleResponse(string messageText)
        {
            try
            {
                // JObject.Parse throws for text that is not a JSON object. ToObject creates an
                // instance even when no fields match, so any JSON object reaches MessageHandler,
                // possibly with all fields null.
                JObject parsedJson = JObject.Parse(messageText);
                //try to convert json to CallEventDto
                var callEventDto = parsedJson.ToObject<CallEventDto>();
                if (callEventDto != null)
                {
                    MessageHandler?.Invoke(callEventDto);
                }
            }
            catch (System.Exception)
            {
            }

        }

        public Uri Url => _webSocket.Url;

        public OnMessageDelegate MessageHandler { get; set; }

        /// <summary>
        /// StartOrFail throws if the connection cannot be opened. On success LastReceived is reset,
        /// so silence is measured from connect time.
        /// </summary>
        public async Task Connect()
        {
            await _webSocket.StartOrFail();
            LastReceived = DateTime.Now;
        }

        public void Dispose()
        {
            _webSocket?.Dispose();
        }


        /// <summary>
        /// Sends a normal-closure close frame, or completes at once if there is no socket.
        /// </summary>
        public Task Disconnect()
        {
            return _webSocket?.Stop(WebSocketCloseStatus.NormalClosure, "Goodbye") ?? Task.CompletedTask;
        }

        /// <summary>
        /// Receives the deserialized CallEventDto, typed as object.
        /// </summary>
        public delegate void OnMessageDelegate(object obj);
    }
}
