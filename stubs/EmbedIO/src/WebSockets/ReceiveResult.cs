// Part of the EmbedIO stand-in: the IWebSocketReceiveResult given with each whole message.
namespace EmbedIO.WebSockets
{
    internal sealed class ReceiveResult : IWebSocketReceiveResult
    {
    }
}
