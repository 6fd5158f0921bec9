/*
 * Base for Gripp related record types: subclasses declare Fields and may override LinkFields, and
 * GetFieldValue turns a record's JSON into display values. Ids get the type id as a prefix, icons
 * resolve to add-in images, and DateTime values given as an object with date and timezone are
 * converted to UTC. Empty titles become (no name). SortField chooses the first DateTime field,
 * falling back to the Id field. A static cache shares TimeZoneInfo lookups by zone id across all
 * types.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TimeZoneConverter;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Gripp
{
    internal abstract class GrippRelatedRecordType : CrmRelatedRecordType
    {
        /// <summary>
        /// The cache is shared by all instances and threads; an unknown zone id is cached as Local,
        /// so later lookups of that id reuse Local without trying again.
        /// </summary>
        private static readonly ConcurrentDictionary<string, TimeZoneInfo> _cachedTimeZones = new ConcurrentDictionary<string, TimeZoneInfo>();

        private static TimeZoneInfo GetTimeZoneInfo(string tzid)
        {
            return _cachedTimeZones.GetOrAdd(tzid, id =>
            {
                if (TZConvert.TryGetTimeZoneInfo(id, out var tzi))
                {
                    return tzi;
                }
                Logger.Warning($"Could not get timezone '{id}'. Using local timezone instead ({TimeZoneInfo.Local.Id}).");
                return TimeZoneInfo.Local;
            });
        }

        public override bool SupportsEdit => true;

        internal virtual string SortField
        {
            get
            {
                // For example, offers declare Date with the property date, so they sort by date; a
                // type with no DateTime field sorts by its Id property, and with neither the
                // result is null.
                string sortField = Fields.FirstOrDefault(f => f.WellKnownName == RelatedFieldWellKnownName.DateTime)?.Property;
                if (sortField == null)
                {
                    var idField = Fields.FirstOrDefault(f => f.WellKnownName == RelatedFieldWellKnownName.Id);
                    if (idField == null)
                        return null;
                    sortField = idField.Property;
                }
                return sortField;
            }
        }

        /// <summary>
        /// These are the default link field names; offers and projects override them to map
        /// employee to employees.
        /// </summary>
        internal virtual Dictionary<string, string> LinkFields => new Dictionary<string, string>
        {
            {"contact", "contact"},
            {"company", "company"},
            {"employee", "employee"},
        };

        protected GrippRelatedRecordType(GrippAddin addin, string id, string name, RelatedDataKind relationKind)
            : base(addin, id, name, relationKind)
        {
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
                return string.Format("{0}:{1}", Id, base.GetFieldValue(descriptor, json));
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                // The property is used as a JSON path. If it yields null or empty text, the
                // property string itself becomes the icon name, and dashes are removed before
                // GetImage.
                string icon = (string)json.SelectToken(descriptor.Property);
                if (string.IsNullOrEmpty(icon))
                    icon = descriptor.Property;
                return GrippAddin.GetImage(icon.Replace("-", ""));
            }
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.DateTime)
            {
                var value = json.SelectToken(descriptor.Property);
                // Only object values, carrying date and timezone, are converted here; any other
                // token shape falls through to the base value.
                if (value.Type == JTokenType.Object)
                {
                    var tzi = GetTimeZoneInfo((string)value["timezone"]);
                    // Uses the zone's offset at that date, so daylight saving is applied: a summer
                    // 10:00 in a zone at UTC+1 with daylight saving becomes 08:00 UTC.
                    var date = (DateTime)value["date"];
                    var utcValue = new DateTimeOffset(date, tzi.GetUtcOffset(date));
                    return utcValue.UtcDateTime;
                }
            }
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Title)
            {
                var value = base.GetFieldValue(descriptor, json);
                // Null or empty names are shown as (no name).
                return ((string) value).OrDefaultIfNullOrEmpty("(no name)");
            }
            return base.GetFieldValue(descriptor, json);
        }
    }
}
