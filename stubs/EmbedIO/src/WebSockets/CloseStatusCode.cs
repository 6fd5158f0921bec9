// Stand-in for EmbedIO.WebSockets.CloseStatusCode: WebSocket close codes (RFC 6455).
namespace EmbedIO.WebSockets
{
    public enum CloseStatusCode
    {
        Away = 1001,
        InvalidData = 1007
    }
}
