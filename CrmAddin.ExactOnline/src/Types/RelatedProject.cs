/*
 * Project linked to a record, using Description as title, Notes as description and TypeDescription
 * as its only extra field.
 */
using System;
using System.Collections.Generic;

namespace CrmAddin.ExactOnline.Types
{
    class RelatedProject : RelatedEntity
    {
        /// <summary>
        /// Projects carry no date here, so this is always DateTime.MinValue.
        /// </summary>
        internal override DateTime DateField
        {
            get { return new DateTime(); }
        }

        public string Description { get; set; }

        internal override string TitleField
        {
            get { return Description; }
        }

        public string Notes { get; set; }

        internal override string DescriptionField
        {
            get { return Notes; }
        }

        public string TypeDescription { get; set; }

        /// <summary>
        /// Rebuilt on each read, with the type description under the Type label.
        /// </summary>
        internal override Dictionary<string, object> OtherFields
        {
            get
            {
                return new Dictionary<string, object>
                {
                    { "Type", TypeDescription },
                };
            }
        }
    }
}
