/*
 * User id, full name and current division code, deserialized from JSON.
 */
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline.Types
{
    [JsonObject]
    public class SystemMe
    {
        public string UserId { get; set; }

        public string FullName { get; set; }

        public int CurrentDivision { get; set; }
    }
}
