// Stand-in for EmbedIO.HttpListenerMode: which listener serves requests (this stand-in always uses System.Net.HttpListener).
namespace EmbedIO
{
    public enum HttpListenerMode
    {
        EmbedIO
    }
}
