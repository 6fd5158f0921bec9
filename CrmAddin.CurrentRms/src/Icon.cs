/*
 * Member image data; the thumbnail URL becomes the address book picture.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Icon
    {
        public string ThumbUrl { get; set; }
    }
}
