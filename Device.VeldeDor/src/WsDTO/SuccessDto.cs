/*
 * Success is an int. Required.Always makes deserialization throw when the success key is missing
 * or null.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class SuccessDto
    {
        [JsonProperty("success", Required = Required.Always)]
        public int Success { get; set; }
    }
}
