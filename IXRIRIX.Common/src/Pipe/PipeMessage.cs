/*
 * Message types sent over the pipes as JSON: a request carries a topic, a trace id and optional
 * JSON data, and a response adds a success flag and message text. PipeRequestEventArgs gives a
 * server-side handler a callback that writes its response back on the connection the request
 * arrived on.
 */
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace IXRIRIX.Common.Pipe
{
    public class PipeMessageEventArgs : EventArgs
    {
        public PipeRequest Message { get; }

        public PipeMessageEventArgs(PipeRequest message)
        {
            Message = message;
        }
    }

    public class PipeRequestEventArgs : PipeMessageEventArgs
    {
        private readonly Func<PipeResponse, Task> m_responseAction;

        public PipeRequestEventArgs(PipeRequest message, Func<PipeResponse, Task> respondAction)
            : base(message)
        {
            m_responseAction = respondAction;
        }

        /// <summary>
        /// 响应消息
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public Task ResponseAsync(PipeResponse response)
        {
            return m_responseAction(response);
        }
    }

    public class PipeRequest
    {
        /// <summary>
        /// Used by the JSON deserializer; starts with an empty topic and a fresh trace id, which
        /// incoming properties then overwrite.
        /// </summary>
        [JsonConstructor]
        public PipeRequest() : this(string.Empty)
        {
        }

        public PipeRequest(string topic, JsonNode? data = null)
        {
            Topic = topic;
            TraceId = Guid.NewGuid().ToString();
            Data = data;
        }

        public string Topic { get; set; }

        public string? TraceId { get; init; }

        public JsonNode? Data { get; set; }
    }

    public class PipeResponse : PipeRequest
    {
        [JsonConstructor]
        public PipeResponse() { }

        /// <summary>
        /// Copies the request's trace id so the reply can be matched to its request.
        /// </summary>
        public PipeResponse(PipeRequest request) : base(request.Topic)
        {
            TraceId = request.TraceId;
        }

        public bool Success { get; set; }

        public string? Message { get; set; }
    }
}
