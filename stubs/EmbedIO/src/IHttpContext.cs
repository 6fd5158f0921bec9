// Stand-in for EmbedIO.IHttpContext: one HTTP request/response pair passed through the modules.
namespace EmbedIO
{
    public interface IHttpContext
    {
        IHttpRequest Request { get; }

        IHttpResponse Response { get; }

        void SetHandled();
    }
}
