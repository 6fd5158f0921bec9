// Stand-in for EmbedIO.WebSockets.WebSocketModule: accepts WebSocket upgrades (under Mono, whose HttpListener has none, on the
// connection's own stream), keeps the connected clients and hands each whole message to the subclass.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Swan.Logging;

namespace EmbedIO.WebSockets
{
    public abstract class WebSocketModule : WebModuleBase, IDisposable
    {
        private readonly bool _enableConnectionWatchdog;
        private readonly List<WebSocketContext> _contexts = new List<WebSocketContext>();

        protected WebSocketModule(string urlPath, bool enableConnectionWatchdog)
            : base(urlPath)
        {
            _enableConnectionWatchdog = enableConnectionWatchdog;
        }

        public override bool IsFinalHandler => true;

        protected IReadOnlyList<IWebSocketContext> ActiveContexts
        {
            get
            {
                lock (_contexts)
                {
                    return _contexts.ToArray();
                }
            }
        }

        protected virtual Task OnClientConnectedAsync(IWebSocketContext context)
        {
            return Task.CompletedTask;
        }

        protected abstract Task OnMessageReceivedAsync(IWebSocketContext context, byte[] buffer, IWebSocketReceiveResult result);

        protected Task BroadcastAsync(string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            return Task.WhenAll(ActiveContexts.Select(async c =>
            {
                try
                {
                    await c.WebSocket.SendAsync(bytes, true).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Logger.Log(LogLevel.Warning, nameof(WebSocketModule), $"Broadcast to {c.Id} failed: {e.Message}");
                }
            }));
        }

        protected override async Task OnRequestAsync(IHttpContext context)
        {
            if (!context.Request.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }

            var httpContext = (ListenerHttpContext)context;
            // The watchdog keeps idle connections checked with pings; without it none are sent.
            var keepAlive = _enableConnectionWatchdog ? WebSocket.DefaultKeepAliveInterval : Timeout.InfiniteTimeSpan;
            var listenerContext = httpContext.ListenerContext;
            var connection = Type.GetType("Mono.Runtime") != null ? Field(listenerContext, "cnc") : null;
            var socket = connection != null
                ? await AcceptOnConnectionAsync(connection, context.Request.Headers["Sec-WebSocket-Key"], keepAlive).ConfigureAwait(false)
                : (await listenerContext.AcceptWebSocketAsync(null, keepAlive).ConfigureAwait(false)).WebSocket;
            httpContext.IsUpgraded = true;
            var client = new WebSocketContext(context.Request.Url, context.Request.Headers, socket);
            lock (_contexts)
            {
                _contexts.Add(client);
            }

            Logger.Log(LogLevel.Debug, nameof(WebSocketModule), $"Client {client.Id} connected from {client.RequestUri}");
            try
            {
                await OnClientConnectedAsync(client).ConfigureAwait(false);
                await ReceiveAsync(client).ConfigureAwait(false);
            }
            finally
            {
                lock (_contexts)
                {
                    _contexts.Remove(client);
                }

                client.Socket.Socket.Dispose();
                // Mono's connection stream doesn't own its socket: the connection closes it.
                connection?.GetType().GetMethod("CloseSocket", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(connection, null);
                Logger.Log(LogLevel.Debug, nameof(WebSocketModule), $"Client {client.Id} disconnected");
            }
        }

        private static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        // The RFC 6455 handshake answered on Mono's HttpConnection stream, then Mono's own WebSocket (framing, masking, ping, close) over it.
        private static async Task<WebSocket> AcceptOnConnectionAsync(object connection, string key, TimeSpan keepAlive)
        {
            var stream = (Stream)Field(connection, "stream");
            var accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            var head = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            await stream.WriteAsync(head, 0, head.Length).ConfigureAwait(false);
            var create = typeof(WebSocket).GetMethod("CreateFromStream", new[] { typeof(Stream), typeof(bool), typeof(string), typeof(TimeSpan) });
            return (WebSocket)create.Invoke(null, new object[] { stream, true, null, keepAlive });
        }

        private async Task ReceiveAsync(WebSocketContext client)
        {
            var socket = client.Socket.Socket;
            var buffer = new byte[16 * 1024];
            var message = new MemoryStream();
            try
            {
                while (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseSent)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        if (socket.State == WebSocketState.CloseReceived)
                        {
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).ConfigureAwait(false);
                        }

                        break;
                    }

                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }

                    var data = message.ToArray();
                    message.SetLength(0);
                    try
                    {
                        await OnMessageReceivedAsync(client, data, new ReceiveResult()).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        Logger.Log(LogLevel.Error, nameof(WebSocketModule), $"Message from {client.Id} failed: {e}");
                    }
                }
            }
            catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is OperationCanceledException)
            {
                // The connection was dropped or the module disposed.
            }
        }

        public void Dispose()
        {
            foreach (var client in ActiveContexts.Cast<WebSocketContext>())
            {
                client.Socket.Socket.Abort();
            }
        }
    }
}
