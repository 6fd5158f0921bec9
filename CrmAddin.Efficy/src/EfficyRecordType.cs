/*
 * Abstract base for Efficy address book record types that lets each subclass supply its field
 * list, key field and plural name while sharing the column descriptors declared here.
 * TryBuildSearchRequest picks the request body: a configured query key sends every search
 * criterion, and otherwise only a phone-number search is possible. The plural name feeds the
 * warning logged when neither path applies.
 */
using System;
using System.Net.Http;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using Attribute = System.Attribute;

namespace CrmAddin.Efficy
{
    abstract class EfficyRecordType : AddressBookRecordType
    {
        /// <summary>
        /// Each concrete record type must supply these three values; the base class only reads
        /// PluralName itself.
        /// </summary>
        internal abstract AddressBookFieldDescriptor[] Fields { get; }
        internal abstract string KeyField { get; }
        internal abstract string PluralName { get; }

        /// <summary>
        /// Shared by both record types; each subclass appends its own fields after these.
        /// </summary>
        protected readonly AddressBookFieldDescriptor[] _commonFields =
        {
            City, Phone1, Phone2, Phone3, Phone4, Fax1, Fax2,
            Email1, Email2, Email3, Web1, Memo, Picture
        };

        /// <summary>
        /// Passes every argument unchanged to the base; by default the type cannot be created, is
        /// not shown in edit mode, has no related data and is not residential.
        /// </summary>
        public EfficyRecordType(ICrmAddin addin, string id, string name, bool canCreate = false,  bool canShowInEditMode = false,
            RelatedDataRecordType[] relatedDataRecordTypes = null, bool isResidential = false) : 
            base(addin, id, name, canCreate, canShowInEditMode,relatedDataRecordTypes,isResidential)
        { }

        /// <summary>
        /// Returns false with a null request when there is no query key and no usable phone number.
        /// </summary>
        internal bool TryBuildSearchRequest(string queryKey, string name, string tel, string city, string email, string what, out EfficySoapRequest request)
        {
            // The query-key path wins: once a key is set, all criteria go into the query body and
            // the phone checks below are skipped, even when tel is empty.
            if (!string.IsNullOrEmpty(queryKey))
            {
                // Criteria are passed exactly as received, so any % wildcards in name, tel, city,
                // email or what reach the query body.
                request = new EfficySoapRequest().WithQueryBody(queryKey, name, tel, city, email, what);
                return true;
            }
            // A phone made only of wildcards would match everything, so it is treated as empty.
            if (string.IsNullOrWhiteSpace(tel) || tel == "%" || tel == "%%")
            {
                // Only a warning is logged; no exception is thrown, so callers must act on the
                // false result.
                Logger.Warning("Without a configured query key, " + PluralName + 
                    " can only be searched by telephone number");
                request = null;
                return false;
            }
            // Wildcards are stripped because the phone search takes a plain number, e.g. "%0123%"
            // becomes "0123".
            request = new EfficySoapRequest().WithSearchContactsByPhoneBody(tel.Replace("%",""));
            // A value such as "%%555%" becomes "555" and passes the checks above because it has
            // more than two characters.
            return true;
        }

        /// <summary>
        /// These statics are set when the type is initialized, before any instance exists, so
        /// _commonFields sees them even though it is declared above them.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor City =
            new AddressBookFieldDescriptor("CITY", FieldType.Text, FieldWellKnownName.City, "City", int.MaxValue);

        /// <summary>
        /// The four phone columns share one well-known name and differ only in column id and label.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Phone1 = new AddressBookFieldDescriptor("PHONE1", FieldType.Phone,
            FieldWellKnownName.Phone, "Phone 1", int.MaxValue);
        internal static readonly AddressBookFieldDescriptor Phone2 = new AddressBookFieldDescriptor("PHONE2", FieldType.Phone,
            FieldWellKnownName.Phone, "Phone 2", int.MaxValue);
        internal static readonly AddressBookFieldDescriptor Phone3 = new AddressBookFieldDescriptor("PHONE3", FieldType.Phone,
            FieldWellKnownName.Phone, "Phone 3", int.MaxValue);
        internal static readonly AddressBookFieldDescriptor Phone4 = new AddressBookFieldDescriptor("PHONE4", FieldType.Phone,
            FieldWellKnownName.Phone, "Phone 4", int.MaxValue);

        /// <summary>
        /// Fax numbers use the phone field type but keep their own well-known name, so they stay
        /// apart from the phone columns.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Fax1 = new AddressBookFieldDescriptor("FAX1", FieldType.Phone,
            FieldWellKnownName.Fax, "Fax 1", int.MaxValue);
        internal static readonly AddressBookFieldDescriptor Fax2 = new AddressBookFieldDescriptor("FAX2", FieldType.Phone,
            FieldWellKnownName.Fax, "Fax 2", int.MaxValue);

        internal static readonly AddressBookFieldDescriptor Email1 = new AddressBookFieldDescriptor("EMAIL1", FieldType.Email,
            FieldWellKnownName.Email, "Email Address 1", int.MaxValue);
        internal static readonly AddressBookFieldDescriptor Email2 = new AddressBookFieldDescriptor("EMAIL2", FieldType.Email,
            FieldWellKnownName.Email, "Email Address 2", int.MaxValue);
        internal static readonly AddressBookFieldDescriptor Email3 = new AddressBookFieldDescriptor("EMAIL3", FieldType.Email,
            FieldWellKnownName.Email, "Email Address 3", int.MaxValue);

        internal static readonly AddressBookFieldDescriptor Web1 = new AddressBookFieldDescriptor("WEB1", FieldType.Text, 
            FieldWellKnownName.Website, "Web Address", int.MaxValue);

        internal static readonly AddressBookFieldDescriptor Memo = new AddressBookFieldDescriptor("MEMO", FieldType.Text, 
            FieldWellKnownName.Notes, "Memo", int.MaxValue);

        /// <summary>
        /// Read-only thumbnail column; the prefix keeps it out of inserts.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Picture = new AddressBookFieldDescriptor("RO#PICTURE", FieldType.Image, FieldWellKnownName.Picture, "Picture", int.MaxValue);
    }
}
