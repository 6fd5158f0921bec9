// Part of the EmbedIO stand-in: an IWebSocket over a System.Net.WebSockets.WebSocket.
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EmbedIO.WebSockets
{
    internal sealed class ListenerWebSocket : IWebSocket
    {
        // A System.Net WebSocket allows one send at a time.
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

        public ListenerWebSocket(WebSocket socket)
        {
            Socket = socket;
        }

        public WebSocket Socket { get; }

        public async Task SendAsync(byte[] buffer, bool isText, CancellationToken cancellationToken = default)
        {
            await _sendLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                var type = isText ? WebSocketMessageType.Text : WebSocketMessageType.Binary;
                await Socket.SendAsync(new ArraySegment<byte>(buffer), type, true, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        public Task CloseAsync(CloseStatusCode code, string comment = null, CancellationToken cancellationToken = default)
        {
            if (Socket.State != WebSocketState.Open && Socket.State != WebSocketState.CloseReceived)
            {
                return Task.CompletedTask;
            }

            // The protocol allows at most 123 bytes of close reason.
            while (comment != null && Encoding.UTF8.GetByteCount(comment) > 123)
            {
                comment = comment.Substring(0, comment.Length - 1);
            }

            // Only the close frame is sent here; the receive loop reads the client's answer and ends.
            return Socket.CloseOutputAsync((WebSocketCloseStatus)code, comment, cancellationToken);
        }
    }
}
