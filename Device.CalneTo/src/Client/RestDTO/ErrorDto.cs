using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class ErrorDto
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("messages")]
        public ErrorMessagesDto Messages { get; set; }

        // The messages of a refused save, by field.
        public class ErrorMessagesDto
        {
            [JsonProperty("validation_exception")]
            public Dictionary<string, string[]> ValidationException { get; set; }
        }
    }
}
