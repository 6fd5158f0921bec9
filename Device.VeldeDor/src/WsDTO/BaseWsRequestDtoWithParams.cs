/*
 * Adds a typed params object to the envelope. The class and new() constraint limit each params
 * type to a class with a parameterless constructor.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public abstract class BaseWsRequestDtoWithParams<T>
        : BaseWsRequestDto
        where T : class, new()
    {
        protected BaseWsRequestDtoWithParams()
        {
        }

        [JsonProperty("params")] public T Params { get; set; }
    }
}
