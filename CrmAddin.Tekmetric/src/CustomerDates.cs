/*
 * Holds the update, create and delete dates and the id read from one customer JSON object, so the
 * cursor can compare them with the last sync time.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.Tekmetric
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    internal class CustomerDates
    {
        public DateTime UpdatedDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime DeletedDate { get; set; }
        public long Id { get; set; }
    }
}
