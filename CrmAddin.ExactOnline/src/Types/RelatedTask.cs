/*
 * Task linked to a record, with Notes as description and status and task type as extra fields.
 */
using System;
using System.Collections.Generic;

namespace CrmAddin.ExactOnline.Types
{
    class RelatedTask : RelatedEntity
    {
        public string Description { get; set; }

        /// <summary>
        /// Falls back to the task type description only when Description is null; an empty
        /// Description is still used.
        /// </summary>
        internal override string TitleField
        {
            get { return Description ?? TaskTypeDescription; }
        }


        public string Notes { get; set; }

        internal override string DescriptionField
        {
            get { return Notes; }
        }

        public string StatusDescription { get; set; }

        public string TaskTypeDescription { get; set; }

        public DateTime ActionDate { get; set; }

        /// <summary>
        /// ActionDate when set, else Created; if both are unset the result is DateTime.MinValue.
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

        /// <summary>
        /// Rebuilt on each read; null values remain as entries.
        /// </summary>
        internal override Dictionary<string, object> OtherFields
        {
            get
            {
                return new Dictionary<string, object>
                {
                    { "Status", StatusDescription },
                    { "Type", TaskTypeDescription }
                };
            }
        }
    }
}
