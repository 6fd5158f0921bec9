/*
 * Document linked to a record: Subject is the title, TypeDescription the description and
 * DocumentDate the date.
 */
using System;
using System.Collections.Generic;

namespace CrmAddin.ExactOnline.Types
{
    class RelatedDocument : RelatedEntity
    {
        public string Subject { get; set; }

        internal override string TitleField
        {
            get { return Subject; }
        }

        public string TypeDescription { get; set; }

        internal override string DescriptionField
        {
            get { return TypeDescription; }
        }

        public DateTime DocumentDate { get; set; }

        internal override DateTime DateField
        {
            get { return DocumentDate; }
        }


        public string SourceDescription { get; set; }

        public string DocumentViewUrl { get; set; }

        /// <summary>
        /// Builds a new dictionary on each read with the source description and view URL under the
        /// Source and URL keys; null values stay in as entries.
        /// </summary>
        internal override Dictionary<string, object> OtherFields
        {
            get
            {
                return new Dictionary<string, object>
                {
                    { "Source", SourceDescription },
                    { "URL", DocumentViewUrl }
                };
            }
        }
    }
}
