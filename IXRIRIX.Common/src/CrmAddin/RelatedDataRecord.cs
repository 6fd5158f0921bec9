/*
 * Immutable entry of related data owned by a CRM addin, whose timestamp is normalised to UTC when
 * the entry is built.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.CrmAddin
{
    public class RelatedDataRecord : AddinRecord
    {
        public RelatedDataRecordType Type { get; }
        public ImageSet Icon { get; }
        public DateTime DateTimeUtc { get; }
        public string Title { get; }
        public string Description { get; }
        public IReadOnlyDictionary<string, object> Fields { get; }

        /// <summary>
        /// type must not be null, because the base call reads type.Addin. This short form leaves
        /// Icon, Title, Description and Fields null.
        /// </summary>
        public RelatedDataRecord(RelatedDataRecordType type, string id) : base(type.Addin, id)
        {
            Type = type;
        }

        public RelatedDataRecord(RelatedDataRecordType type, string id, ImageSet icon, DateTime dateTime, string title, string description, Dictionary<string, object> fields = null) :
            this(type, id)
        {
            Type = type;
            Icon = icon;
            // An Unspecified kind is taken as already UTC, Local is converted, and Utc passes
            // through unchanged. For example, an unspecified 10:00 stays 10:00 UTC.
            DateTimeUtc = dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) : dateTime.ToUniversalTime();
            Title = title;
            Description = description;
            Fields = fields ?? new Dictionary<string, object>(0);
        }

        public override string ToString()
        {
            return (this.Type?.Id ?? "<null>") + ": " + (this.Title ?? "<null>");
        }
    }
}
