/*
 * WebSocket client that receives Zoom push events and turns each JSON message into a typed event
 * object. The constructor sets up the socket with a bearer header and reconnection disabled, then
 * subscribes to incoming messages. Each message text goes first to the optional raw callback and
 * then to HandleResponse. HandleResponse looks the event name up in EventMap and passes the
 * deserialized DTO to MessageHandler. Connect must be called before any message arrives, and if
 * MessageHandler is unset, parsed messages are dropped.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Device.Zoom.Client.WsDTO;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using Websocket.Client;

namespace Device.Zoom.Client
{
    public class ZoomWsClient
    {
        public const int PendingWaitTimeout = 5000;

        /// <summary>
        /// Keys compare case-insensitively, so "Phone.Caller_Ringing" also maps to PhoneEventDto;
        /// events not listed here are logged as unknown and skipped.
        /// </summary>
        static readonly Dictionary<string, Type> EventMap = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            {"phone.caller_ringing", typeof(PhoneEventDto)},
            {"phone.caller_connected", typeof(PhoneEventDto)},
            {"phone.caller_ended", typeof(PhoneEventDto)},
            {"phone.callee_ringing", typeof(PhoneEventDto)},
            {"phone.callee_answered", typeof(PhoneEventDto)},
            {"phone.callee_ended", typeof(PhoneEventDto)},
            {"phone.callee_rejected", typeof(PhoneEventDto)},
            {"phone.callee_connected", typeof(PhoneEventDto)},
            {"phone.callee_missed", typeof(PhoneEventDto)},
            {"user.presence_status_updated", typeof(UserEventDto)},
            {"user.signed_in", typeof(UserEventDto)},
        };

        private readonly WebsocketClient _webSocket;

        public ZoomWsClient(string accessToken, string url, Action<string> received = null)
        {
            var uri = new Uri(url);
            // The factory runs whenever the library creates a socket, and the header always
            // carries the token captured at construction.
            _webSocket = new WebsocketClient(uri, () =>
            {
                var wsOptions = new ClientWebSocket();
                wsOptions.Options.SetRequestHeader("Authorization", $"Bearer {accessToken}");
                return wsOptions;
            }) {IsReconnectionEnabled = false};

            // The raw callback runs before parsing, so it still sees messages that HandleResponse
            // later skips or fails on.
            _webSocket.MessageReceived.Subscribe(message =>
            {
                received?.Invoke(message.Text);
                HandleResponse(message.Text);
            });
        }
        
        /// <summary>
        /// JObject.Parse throws on text that is not a JSON object, and that exception is raised
        /// inside the subscription callback. A message without an event value returns here
        /// silently.
        /// </summary>
        private void HandleResponse(string messageText)
        {
            var jObject = JObject.Parse(messageText);
            var eventValue = jObject.Value<string>("event");
            if (eventValue is null)
                return;

            var dtoType = EventMap.GetValueOrDefault(eventValue);
            if (dtoType is null)
            {
                Logger.Warning($"Unknown event: {eventValue}");
                return;
            }

            // The whole message, envelope included, is deserialized, so the handler receives, for
            // example, a PhoneEventDto whose Payload.Object holds the call. The handler must cast
            // obj to the mapped type.
            var obj = jObject.ToObject(dtoType);
            MessageHandler?.Invoke(obj);
        }

        public Uri Url => _webSocket.Url;

        public OnMessageDelegate MessageHandler { get; set; }

        public delegate void OnMessageDelegate(object obj);

        public async Task Connect()
        {
            // StartOrFail throws when the connection cannot be opened, and with reconnection
            // disabled nothing retries it.
            await _webSocket.StartOrFail();
        }

        public void Dispose() => _webSocket?.Dispose();

        /// <summary>
        /// Closes the socket with a NormalClosure status and the "Goodbye" description.
        /// </summary>
        public Task Disconnect() =>
            _webSocket?.Stop(WebSocketCloseStatus.NormalClosure, "Goodbye") ?? Task.CompletedTask;
    }
}
