/*
 * Mirrors a response envelope: acknowledgement and message types, user and technical messages, a
 * data object, a record total, a token and a response id.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.PropertyCrm.Api
{
    public class ResponseObject
    {
        public string AcknowledgeType { get; set; }
        public string MessageType { get; set; }
        public string Message { get; set; }
        public JObject Data { get; set; }
        public int TotalRecords { get; set; }
        public string TechnicalMessage { get; set; }
        public string Token { get; set; }
        public string ResponseId { get; set; }
    }
}
