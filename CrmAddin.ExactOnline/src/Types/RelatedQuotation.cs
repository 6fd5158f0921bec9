/*
 * Quotation linked to a record, dated by QuotationDate, with Remarks as description and status
 * plus reference as extra fields.
 */
using System;
using System.Collections.Generic;

namespace CrmAddin.ExactOnline.Types
{
    class RelatedQuotation : RelatedEntity
    {
        /// <summary>
        /// {0} is appended to each of the three account property names and {1} is the guid, so one
        /// OData filter matches the account as delivery, invoice or order account.
        /// </summary>
        internal const string FilterFormatString = "DeliveryAccount{0} eq guid'{1}' or InvoiceAccount{0} eq guid'{1}' or OrderAccount{0} eq guid'{1}'";

        public DateTime QuotationDate { get; set; }

        internal override DateTime DateField
        {
            get { return QuotationDate; }
        }

        public string Description { get; set; }

        /// <summary>
        /// Joins YourRef and Description with a space, then trims; a null YourRef with Description
        /// "Offer" gives "Offer".
        /// </summary>
        internal override string TitleField
        {
            get { return (YourRef + " " + Description).Trim(); }
        }


        public string Remarks { get; set; }

        internal override string DescriptionField
        {
            get { return Remarks; }
        }

        public string StatusDescription { get; set; }

        public string YourRef { get; set; }

        internal override Dictionary<string, object> OtherFields
        {
            get
            {
                return new Dictionary<string, object>
                {
                    { "Status", StatusDescription },
                    { "Your ref", YourRef }
                };
            }
        }
    }
}
