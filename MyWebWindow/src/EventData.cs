/*
 * Event record filled from JSON by Json.NET, with fields for DOM event details, clipboard text and
 * messages; the payload arrives as a JSON string and is parsed into a JToken only when first read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MyWebWindow
{
    public class EventData
    {
        private JToken _payload;
        /// <summary>
        /// Parsed once and cached in _payload; a null or empty string yields null and is rechecked
        /// on each read, and invalid JSON throws from JToken.Parse on every read.
        /// </summary>
        public JToken Payload
        {
            get
            {
                if (_payload != null)
                {
                    return _payload;
                }
                if (string.IsNullOrEmpty(StringPayload))
                {
                    return null;
                }
                _payload = JToken.Parse(StringPayload);
                return _payload;
            }
        }
        
        /// <summary>
        /// Private, so it is filled only by Json.NET through its JsonProperty attribute.
        /// </summary>
        [JsonProperty("payload")]
        private string StringPayload { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("clipboard")]
        public string Clipboard { get; set; }

        [JsonProperty("innerId")]
        public string InnerId { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("targetId")]
        public string TargetId { get; set; }

        [JsonProperty("className")]
        public string ClassName { get; set; }

        [JsonProperty("clientX")]
        public double ClientX { get; set; }

        [JsonProperty("clientY")]
        public double ClientY { get; set; }

        /// <summary>
        /// Stays Unknown when the JSON has no button field.
        /// </summary>
        [JsonProperty("button")]
        public MouseButton Button { get; set; } = MouseButton.Unknown;

        [JsonProperty("key")]
        public int Key { get; set; }

        public static class CommonTypes
        {
            public static string ContentLoaded = "DOMContentLoaded";
            public static string MouseUp = "mouseup";
        }
    }
}
