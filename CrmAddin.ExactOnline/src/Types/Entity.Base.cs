/*
 * Common base for entities exchanged as JSON: null members are omitted, and the marked timestamp
 * and date members are also dropped while they hold their default, such as a zero Timestamp or
 * DateTime.MinValue.
 */
using System;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ExactOnline.Types
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public abstract class Entity
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Timestamp { get; set; }

        public string ID { get; set; }        

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime EndDate { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime StartDate { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime Created { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime Modified { get; set; }

        /// <summary>
        /// Each subclass supplies its own mapping onto address book fields.
        /// </summary>
        internal abstract AddressBookField[] GetABFields();
    }
}
