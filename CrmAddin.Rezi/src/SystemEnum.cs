/*
 * Holds a numeric id and a name, both serialized as JSON by Json.NET.
 */
using Newtonsoft.Json;

namespace CrmAddin.Rezi.Api
{
    public class SystemEnum
    {
        public SystemEnum()
        {

        }

        public long Id { get; set; }

        /// <summary>
        /// Json.NET skips non-public members unless they are marked like this.
        /// </summary>
        [JsonProperty]
        internal string SystemName { get; set; }
    }
}
