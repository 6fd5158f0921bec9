using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    /// <summary>
    /// Формат ошибок API и PortaBilling.
    ///     Формат - https://developer.veldedor.com/docs/en/rest-json-api/errors
    /// </summary>
    public class ErrorDto
    {
        /// <summary>
        /// Код ошибки
        /// </summary>
        [JsonProperty("faultcode")]
        public string Faultcode { get; set; }

        /// <summary>
        /// Описание ошибки
        /// </summary>
        [JsonProperty("faultstring")]
        public string Faultstring { get; set; }
    }
}
