// Stand-in for EmbedIO.WebSockets.IWebSocket: sending on and closing one client's WebSocket.
using System.Threading;
using System.Threading.Tasks;

namespace EmbedIO.WebSockets
{
    public interface IWebSocket
    {
        Task SendAsync(byte[] buffer, bool isText, CancellationToken cancellationToken = default);

        Task CloseAsync(CloseStatusCode code, string comment = null, CancellationToken cancellationToken = default);
    }
}
