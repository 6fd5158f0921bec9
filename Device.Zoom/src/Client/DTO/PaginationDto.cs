/*
 * Holds the paging fields that the list responses UsersDto, PhoneUsersDto and CallLogsDto inherit.
 * NextPageToken stays null when the key is absent.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class PaginationDto
    {
        [JsonProperty("page_count")]
        public long PageCount { get; set; }

        [JsonProperty("page_number")]
        public long PageNumber { get; set; }

        [JsonProperty("page_size")]
        public long PageSize { get; set; }

        [JsonProperty("total_records")]
        public long TotalRecords { get; set; }

        [JsonProperty("next_page_token")]
        public string NextPageToken { get; set; }
    }
}
