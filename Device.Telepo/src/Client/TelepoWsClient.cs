/*
 * Keeps a WebSocket session, with automatic reconnection turned off, and matches incoming messages
 * to requests by .NET type. Every received text goes to ParseMessage, which keeps the first type
 * in RegisteredResponses that deserializes. HandleResponse then answers pings, completes the
 * waiting SendForResult whose response type matches, or passes the object to MessageHandler.
 * Connect must run first: it starts the socket and sends the auth request. Only one request can
 * wait for a given response type at a time, because _pendingRequests is keyed by that type.
 */
namespace Device.Telepo.Client
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Logging;
    using WsDTO;
    using Websocket.Client;

    public class TelepoWsClient: IDisposable
    {
        public const int PendingWaitTimeout = 5000;
        public const string DefaultUrl = "wss://wsproxy.galnotec.com/telepo";

        /// <summary>
        /// Tried in this order, so the first type that deserializes decides what a message is. Any
        /// type that is not listed never reaches a caller.
        /// </summary>
        private static readonly Type[] RegisteredResponses =
        {
            typeof(PingResponseDto),
            typeof(ConnectResponseDto),
            typeof(CallEventDto)
        };

        private readonly WebsocketClient _webSocket;

        /// <summary>
        /// Shared by the receive callback and the callers of SendForResult, so it is a concurrent
        /// dictionary. Each key is the expected response type, with no per-request id.
        /// </summary>
        private readonly ConcurrentDictionary<Type, TaskCompletionSource<object>> _pendingRequests =
            new ConcurrentDictionary<Type, TaskCompletionSource<object>>();

        public TelepoWsClient(string url = DefaultUrl)
        {
            _webSocket = new WebsocketClient(new Uri(url))
            {
                IsReconnectionEnabled = false
            };

            // Runs on the socket's receive thread. Every text message goes through HandleResponse.
            _webSocket.MessageReceived
                .Subscribe(message => this.HandleResponse(message.Text));
        }

        private static bool ParseMessage(string text, out object result)
        {
            foreach (var t in TelepoWsClient.RegisteredResponses)
            {
                if (StringExtensions.TryDeserializeJson(text, t, out result))
                {
                    return true;
                }
            }

            result = null;
            return false;
        }

        private void HandleResponse(string messageText)
        {
            if (!ParseMessage(messageText, out var obj))
            {
                Logger.Debug($"Unknown message: {messageText}");
                return;
            }

            // Pings are handled before the pending-request lookup, so they never complete a
            // request and never reach MessageHandler.
            switch (obj)
            {
                case PingResponseDto _:
                    // Sends the reply off the receive thread, and its result is not awaited.
                    Task.Run(this.Pong);
                    return;
            }

            // TryRemove claims the entry, so if two messages of the same type arrive, only the
            // first one completes the waiter.
            if (this._pendingRequests.TryRemove(obj.GetType(), out var tcs))
            {
                tcs.SetResult(obj);
                return;
            }

            // Receives call events and any reply that no request is waiting for. Nothing happens
            // when no handler is set.
            this.MessageHandler?.Invoke(obj);
        }

        public Uri Url => this._webSocket.Url;

        public delegate void OnMessageDelegate(object obj);

        public OnMessageDelegate MessageHandler { get; set; }

        /// <summary>
        /// Starts the socket, then waits for a ConnectResponseDto. It throws if the socket fails to
        /// start, if no reply arrives in time, or if Success is false.
        /// </summary>
        public async Task Connect(string server, string user, string password, string domain)
        {
            await _webSocket.StartOrFail();

            var connectResult = await SendForResult<ConnectResponseDto>(
                new ConnectRequestDto
                {
                    Username = $"{user}@{domain}",
                    Password = password,
                    Provider = server,
                    Type = "Auth",
                });

            if (!connectResult.Success)
            {
                throw new Exception("Failed to auth");
            }
        }

        public Task Pong()
        {
            return this.Send(new PingRequestDto());
        }

        /// <summary>
        /// Registers a waiter keyed by T before sending, so a fast reply cannot arrive before the
        /// waiter exists. Then it waits PendingWaitTimeout (5000) for a matching message.
        /// </summary>
        public async Task<T> SendForResult<T>(object obj)
        {
            // RunContinuationsAsynchronously keeps the awaiting caller's code from running inline
            // on the receive thread when HandleResponse calls SetResult.
            var tcs = new TaskCompletionSource<object>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            // A second call for the same T while the first is still waiting throws
            // InvalidOperationException.
            if (!this._pendingRequests.TryAdd(typeof(T), tcs))
            {
                throw new InvalidOperationException("Already there");
            }

            try
            {
                await this.Send(obj);
                return (T)await tcs.Task.GetResultWithin(
                    PendingWaitTimeout);
            }
            finally
            {
                // Runs on success, timeout or send failure alike, so the slot for T is freed for
                // the next request.
                this._pendingRequests.TryRemove(typeof(T), out _);
            }
        }

        /// <summary>
        /// Serializes with Newtonsoft.Json and hands the text to the socket. The returned task is
        /// already complete.
        /// </summary>
        public Task Send(object obj)
        {
            var json = JsonConvert.SerializeObject(obj);
            _webSocket.Send(json);

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _webSocket?.Dispose();
        }

        /// <summary>
        /// Closes with NormalClosure. It returns a completed task when there is no socket.
        /// </summary>
        public Task Disconnect()
        {
            return _webSocket?.Stop(
                System.Net.WebSockets.WebSocketCloseStatus.NormalClosure,
                "Goodbye") ?? Task.CompletedTask;
        }
    }
}
