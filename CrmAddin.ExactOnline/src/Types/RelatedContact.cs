/*
 * Contact linked to a record, showing FullName as its title and Notes as its description.
 */
using System;

namespace CrmAddin.ExactOnline.Types
{
    class RelatedContact : RelatedEntity
    {
        /// <summary>
        /// Contacts carry no date, so this is always DateTime.MinValue.
        /// </summary>
        internal override DateTime DateField
        {
            get { return new DateTime(); }
        }

        public string FullName { get; set; }

        internal override string TitleField
        {
            get { return this.FullName; }
        }

        public string Notes { get; set; }

        internal override string DescriptionField
        {
            get { return Notes; }
        }
    }
}
