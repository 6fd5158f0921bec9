/*
 * Comm note linked to a record, read from JSON; Subject, Notes and Date fill the title,
 * description and date slots that RelatedEntity declares.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline.Types
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class RelatedCommNote : RelatedEntity
    {
        public string ID { get; set; }

        public string Account { get; set; }

        public string Contact { get; set; }

        public DateTime Date { get; set; }

        public string Notes { get; set; }

        public string Subject { get; set; }

        public string User { get; set; }


        internal override string TitleField
        {
            get { return this.Subject; }
        }

        internal override string DescriptionField
        {
            get { return this.Notes; }
        }

        /// <summary>
        /// Date is returned as is, so a note without a date yields DateTime.MinValue.
        /// </summary>
        internal override DateTime DateField
        {
            get { return this.Date; }
        }
    }
}
