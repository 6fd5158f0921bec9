using System.Collections.Specialized;

namespace IXRIRIX.Common.Extensibility.WebServer
{
    // A websocket connection (Body null) or message (Path null) from client ContextId.
    public class PreparedWsRequest
    {
        public PreparedWsRequest(string contextId, byte[] body, string path, NameValueCollection headers)
        {
            ContextId = contextId;
            Body = body;
            Path = path;
            Headers = headers;
        }

        public string ContextId { get; }
        public byte[] Body { get; }
        public string Path { get; }
        public NameValueCollection Headers { get; }
    }
}
