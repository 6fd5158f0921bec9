// Stand-in for EmbedIO.WebSockets.IWebSocketReceiveResult: passed with each received message (callers read nothing from it).
namespace EmbedIO.WebSockets
{
    public interface IWebSocketReceiveResult
    {
    }
}
