using System.Text;

namespace IXRIRIX.Common.Extensibility.WebServer
{
    // A message for client ContextId; a null or empty ContextId goes to every client.
    public class PreparedWsResponse
    {
        public PreparedWsResponse(string contextId, byte[] body)
        {
            ContextId = contextId;
            Body = body;
        }

        public PreparedWsResponse(string contextId, string text)
            : this(contextId, Encoding.UTF8.GetBytes(text ?? string.Empty))
        {
        }

        public string ContextId { get; }
        public byte[] Body { get; }
    }
}
