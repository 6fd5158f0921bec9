/*
 * Maps a permissions JSON object whose only flag, Reporting, is false when absent.
 */
using Newtonsoft.Json;

namespace Device.Goto.Client.DTO
{
    public class Permissions
    {
        [JsonProperty("reporting")]
        public bool Reporting { get; set; }
    }
}
