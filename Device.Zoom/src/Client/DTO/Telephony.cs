/*
 * Holds telephony settings bound from JSON, with a nested TelephonyRegions object that pairs the
 * allowed region values with the selected one.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class Telephony
    {
        [JsonProperty("third_party_audio")]
        public bool ThirdPartyAudio { get; set; }

        [JsonProperty("audio_conference_info")]
        public string AudioConferenceInfo { get; set; }

        [JsonProperty("show_international_numbers_link")]
        public bool ShowInternationalNumbersLink { get; set; }

        [JsonProperty("telephony_regions")]
        public TelephonyRegions TelephonyRegions { get; set; }
    }

    public class TelephonyRegions
    {
        [JsonProperty("allowed_values")]
        public string[] AllowedValues { get; set; }

        /// <summary>
        /// SelectionValue is a single string, and nothing here checks it against AllowedValues.
        /// </summary>
        [JsonProperty("selection_value")]
        public string SelectionValue { get; set; }
    }
}
