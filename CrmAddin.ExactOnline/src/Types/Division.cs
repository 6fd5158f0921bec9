/*
 * Division data mapped from JSON; properties holding null are left out when this object is
 * serialized.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline.Types
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Division
    {
        public int Code { get; set; }

        public DateTime DivisionMoveDate { get; set; }

        public string Description { get; set; }
    }
}
