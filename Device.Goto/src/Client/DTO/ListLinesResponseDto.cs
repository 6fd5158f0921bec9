/*
 * Shapes a list-of-lines reply: ListLinesResponseDto wraps an items array of LineDto, and each
 * LineDto nests one OrganizationDto. The classes hold data only. Items is null when the key is
 * missing and an empty array when the service sends one.
 */
using Device.Goto.Client.Utils;
using Newtonsoft.Json;


namespace Device.Goto.Client.DTO
{
    public class ListLinesResponseDto
    {
        [JsonProperty("items")]
        public LineDto[] Items { get; set; }
    }

    public class LineDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("organization")]
        public OrganizationDto Organization { get; set; }

        /// <summary>
        /// A bool, so it reads as false when the key is absent.
        /// </summary>
        [JsonProperty("primary")]
        public bool Primary { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }
    }

    public class OrganizationDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
