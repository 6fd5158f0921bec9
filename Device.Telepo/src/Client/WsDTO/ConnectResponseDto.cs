/*
 * Auth reply that Connect waits for. Connect throws when Success is false.
 */
namespace Device.Telepo.Client.WsDTO
{
    using Newtonsoft.Json;

    internal class ConnectResponseDto
    {
        [JsonProperty("Success")]
        public bool Success { get; set; }

        /// <summary>
        /// Deserialized, but Connect does not read it.
        /// </summary>
        [JsonProperty("Authorized")]
        public bool Authorized { get; set; }
    }
}
