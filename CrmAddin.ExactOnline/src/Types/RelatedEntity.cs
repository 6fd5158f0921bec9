/*
 * Abstract base for items linked to a record; each subclass maps its own members onto a title,
 * description and date.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline.Types
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public abstract class RelatedEntity
    {
        /// <summary>
        /// Created and Modified are left out of output while they still hold DateTime.MinValue.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime Created { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime Modified { get; set; }

        internal abstract DateTime DateField { get; }

        internal abstract string TitleField { get; }

        internal abstract string DescriptionField { get; }

        /// <summary>
        /// Has no setter, so it stays null unless a subclass overrides it.
        /// </summary>
        internal virtual Dictionary<string, object> OtherFields { get; }
    }
}
