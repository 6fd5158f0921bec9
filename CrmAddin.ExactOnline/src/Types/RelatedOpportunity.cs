/*
 * Opportunity linked to a record: Name is the title and Notes the description, and stage, reason
 * code and sales type appear as extra labelled values.
 */
using System;
using System.Collections.Generic;

namespace CrmAddin.ExactOnline.Types
{
    class RelatedOpportunity : RelatedEntity
    {
        public DateTime ActionDate { get; set; }

        /// <summary>
        /// Falls back to Created when ActionDate is unset, so an ActionDate of DateTime.MinValue
        /// returns Created, which is itself DateTime.MinValue if also absent.
        /// </summary>
        internal override DateTime DateField
        {
            get
            {
                if (ActionDate != new DateTime())
                {
                    return ActionDate;
                }

                return Created;
            }
        }

        public string Name { get; set; }

        internal override string TitleField
        {
            get { return Name; }
        }


        public string Notes { get; set; }

        internal override string DescriptionField
        {
            get { return Notes; }
        }


        public string NextAction { get; set; }

        public string OpportunityStageDescription { get; set; }
           
        public string ReasonCodeDescription { get; set; }

        public string SalesTypeDescription { get; set; }

        /// <summary>
        /// Builds a new dictionary on each read, keyed by display labels rather than property
        /// names.
        /// </summary>
        internal override Dictionary<string, object> OtherFields
        {
            get
            {
                return new Dictionary<string, object>
                {
                    { "Opportunity stage", OpportunityStageDescription },
                    { "Reason code", ReasonCodeDescription },
                    { "Sales type", SalesTypeDescription }
                };
            }
        }
    }
}
