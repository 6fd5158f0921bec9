// One read from a client socket, in the shape SocketIOClient 3.1's IClientWebSocket.ReceiveAsync returned (3.0.6 has no such type).
using SocketIOClient.Transport;

namespace IXRIRIX.Common.Networking.SocketIo
{
    internal class WebSocketReceiveResult
    {
        public byte[] Buffer { get; set; }
        public int Count { get; set; }
        public bool EndOfMessage { get; set; }
        public TransportMessageType MessageType { get; set; }
    }
}
