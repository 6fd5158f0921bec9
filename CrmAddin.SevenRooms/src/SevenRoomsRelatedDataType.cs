/*
 * Builds display values for SevenRooms related records. Icon, name, description and date are
 * produced here. Every other field comes from the base lookup, and any exception from that lookup
 * becomes null.
 */
using System;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.SevenRooms.Api
{
    internal abstract class SevenRoomsRelatedDataType : CrmRelatedRecordType
    {
        protected SevenRoomsRelatedDataType(SevenRoomsAddin addin, string id, string name, RelatedDataKind relationKind) : base(addin, id, name, relationKind)
        {
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                // The icon is looked up by the type's Name with all spaces removed.
                return SevenRoomsAddin.GetImage(Name.Replace(" ", ""));
            }
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Name)
            {
                // Names are prefixed with the type's Name and a slash.
                return $"{Name}/{base.GetFieldValue(descriptor, json)}";
            }
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Description)
            {
                // The description is composed from raw booking JSON properties. A missing property
                // indexes to null and prints as empty text.
                return $"{json["shift_category"]} Booking for {json["first_name"]} {json["last_name"]} - {json["max_guests"]} guests at {json["VenueName"]}";
            }
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Date)
            {
                // The date is parsed with the current culture and marked Local without converting
                // it. Exceptions on this path are outside the try below.
                return DateTime.SpecifyKind(DateTime.Parse((string)base.GetFieldValue(descriptor, json)), DateTimeKind.Local);
            }
            try
            {
                return base.GetFieldValue(descriptor, json);
            }
            catch
            {
                return null;
            }
        }
    }
}
