/*
 * Maps a mailbox JSON object, and its "self" string is parsed into a Uri.
 */
using Newtonsoft.Json;
using System;

namespace Device.Goto.Client.DTO
{
    public class Mailbox
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("self")]
        public Uri Self { get; set; }
    }
}
