/*
 * Builds a related data record from a JSON object using the subclass's Fields array.
 * GetRelatedDataRecordFromJson reads each descriptor through GetFieldValue, stores every value in
 * a dictionary keyed by display name, and routes values with well-known names into the record's
 * id, title, description, icon and timestamp.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.CrmAddin
{
    public abstract class CrmRelatedRecordType : RelatedDataRecordType
    {
        /// <summary>
        /// Order matters: a later descriptor with the same well-known name or display name
        /// overwrites the earlier value.
        /// </summary>
        protected abstract CrmRelatedRecordFieldDescriptor[] Fields { get; }


        protected CrmRelatedRecordType(ICrmAddin addin, string id, string name, RelatedDataKind relationKind)
            : base(addin, id, name, relationKind)
        {
         
        }

        public virtual bool SupportsShow
        {
            get { return true; }
        }

        public virtual bool SupportsEdit
        {
            get { return false; }
        }

        public virtual RelatedDataRecord GetRelatedDataRecordFromJson(JObject json)
        {
            if (json == null)
            {
                // A null JSON gives a record with a null id, and no field is read.
                return new RelatedDataRecord(this, null);
            }

            string id = null;
            // Name, the add-in icons and DateTime.MinValue stay in place when no field has the
            // matching well-known name.
            string title = Name;
            string description = "";
            ImageSet icon = Addin.GetIcons();
            DateTime when = DateTime.MinValue;
            var fields = new Dictionary<string, object>();

            for (int i = 0; i < Fields.Length; i++)
            {
                var value = GetFieldValue(Fields[i], json);
                fields[Fields[i].DisplayName] = value;

                switch(Fields[i].WellKnownName)
                {
                    case RelatedFieldWellKnownName.Id:
                        // Non-string ids are formatted with the invariant culture, so an integer
                        // 42 becomes "42".
                        id = value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
                        break;
                    case RelatedFieldWellKnownName.Title:
                        title = Convert.ToString(value);
                        break;
                    case RelatedFieldWellKnownName.Description:
                        description = Convert.ToString(value);
                        break;
                    case RelatedFieldWellKnownName.Icon:
                        icon = value as ImageSet;
                        break;
                    case RelatedFieldWellKnownName.DateTime:
                        // Non-DateTime values are parsed with the invariant culture, and an
                        // unparsable string throws.
                        when = value is DateTime time ? time : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        // A field with any other well-known name ends up only in the fields
                        // dictionary.
                        continue;
                }
            }

            return new RelatedDataRecord(this, id, icon, when, title, description, fields);
        }

        public virtual object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            // A missing path gives a null token, which matches no case and is returned as null.
            var token = json.SelectToken(descriptor.Property);
            switch (token?.Type)
            {
                case JTokenType.String:
                    return (string)token;
                case JTokenType.TimeSpan:
                    return (TimeSpan)token;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Bytes:
                    return (byte[])token;
                case JTokenType.Date:
                    return (DateTime)token;
                case JTokenType.Guid:
                    return (Guid)token;
                case JTokenType.Integer:
                    // Integers are widened to long, so a JSON 5 comes back as 5L, and objects and
                    // arrays are returned as the raw token.
                    return (long)token;
                case JTokenType.Null:
                    return null;
                case JTokenType.Uri:
                    return (Uri)token;
            }

            return token;
        }
    }
}
