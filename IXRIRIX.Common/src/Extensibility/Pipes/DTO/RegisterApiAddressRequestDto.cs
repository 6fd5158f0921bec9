/*
 * Pipe command named "RegisterApiAddress" whose payload holds one address string under the
 * all-lowercase JSON key apiaddress.
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensibility.Pipes.DTO
{
    public class RegisterApiAddressRequestDto : CommandDtoWithPayload<RegisterApiAddressRequestDto.PayloadDto>
    {
        public RegisterApiAddressRequestDto()
        : base("RegisterApiAddress")
        { }

        public class PayloadDto
        {
            [JsonProperty("apiaddress")]
            public string ApiAddress { get; set; }
        }
    }
}
