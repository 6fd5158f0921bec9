/*
 * Record type whose address-book ids join the type id, the record's id and its contact URL. Image
 * fields given as http or https URLs are handed to the base class as a pending download task
 * instead of the URL string.
 */
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.MelleNix.Api
{
    internal abstract class MelleNixRecordType : CrmRecordType
    {
        protected override string IdFormat
        {
            // For a type Id of "contact", this gives "contact|{0}|{1}", which is then filled with
            // the record id and its contact_url.
            get => Id + "|{0}|{1}";
        }

        public override string GetAbrIdFromJson(JObject json)
        {
            var id = (string) json[IdProperty];
            var contactUrl = (string) json["contact_url"];
            // A missing id yields null, while a missing contact_url only leaves the last slot
            // empty.
            return id == null ? null : string.Format(IdFormat, id, contactUrl);
        }
        
        public MelleNixRecordType(ICrmAddin addin, string id, string name) : base(addin, id, name)
        {
        }

        protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            var addin = Addin as MelleNixAddin;

            // The ordinal comparison is case-sensitive, so "https" matches but "HTTP" does not.
            if (descriptor.FieldType == FieldType.Image && value is string url && url.StartsWith("http", System.StringComparison.Ordinal))
            {
                // The task is not awaited, so the base method receives a Task<RawImage> as the
                // value.
                value = addin.Client.DownloadImageAsync(url);
            }

            return base.GetAddressBookField(descriptor, value);
        }
    }
}
