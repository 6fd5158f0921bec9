/*
 * Adds a typed "Data" payload to the response base, with T choosing the shape that gets
 * deserialized.
 */
using Newtonsoft.Json;

namespace Device.Daldevan.Client.DTO
{
    public abstract class BaseDtoWithData<T>: BaseDto
    {
        [JsonProperty("Data")]
        public T Data { get; set; }
    }
}
