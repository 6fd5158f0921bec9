/*
 * Wraps the recording storage location setting, pairing the chosen value with the list of values
 * the payload allows.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class Profile
    {
        [JsonProperty("recording_storage_location")]
        public RecordingStorageLocation RecordingStorageLocation { get; set; }
    }

    public class RecordingStorageLocation
    {
        [JsonProperty("allowed_values")]
        public string[] AllowedValues { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
