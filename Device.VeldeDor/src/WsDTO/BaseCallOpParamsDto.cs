/*
 * Abstract base for call-operation params: the answer, hangup, join and transfer params inherit
 * its transport id and call identity.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public abstract class BaseCallOpParamsDto
    {
        protected BaseCallOpParamsDto()
        {
        }

        [JsonProperty("transport_id")]
        public string TransportId { get; set; }

        [JsonProperty("call")]
        public CallDto Call { get; set; }
    }
}
