using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class NumberDto
    {
        // "internal" or the kind of an external number.
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("number")]
        public string NumberNumber { get; set; }
    }
}
