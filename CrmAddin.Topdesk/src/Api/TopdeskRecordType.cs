/*
 * Common base for TOPdesk record types. Each subclass supplies its endpoint, page size and
 * property maps, and this class turns them into the field list requested from the API and into
 * address book records. The cursor uses QueryFields, EntityApiEndPoint and ApiPageSize to fetch
 * pages. It then calls GetAddressBookRecordFromJson for each item, which starts avatar downloads
 * for image fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Topdesk.Api
{
    internal abstract class TopdeskRecordType : CrmRecordType
    {

        /// <summary>
        /// With record type id "Person" the format is "Person/{0}".
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}";
        public virtual string[] QueryFields
        {
            get
            {
                // The id and both dates are requested every time because the cursor reads
                // "creationDate" and "modificationDate" to tell added from changed records and to
                // advance its cache time.
                List<string> fields = new List<string> { {IdProperty}, "creationDate", "modificationDate" };

                foreach (var p in PropertyToDescriptorMap.Keys)
                {
                    // A dotted key adds only its top-level object, and only once. For branches,
                    // "address.city" and "postalAddress.city" add "address" and "postalAddress".
                    if (p.Contains("."))
                    {
                        // Get the topmost property name, e.g. "name" from "name.surname"
                        var name = p.Split('.')[0];
                        if (!fields.Contains(name))
                        {
                            fields.Add(name);
                        }
                    }
                    else
                    {
                        fields.Add(p);
                    }
                }
                return fields.ToArray();
            }
        }

        public abstract string EntityApiEndPoint { get; }
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = Array.Empty<AddressBookFieldDescriptor>();
        public abstract int ApiPageSize { get; }

        /// <summary>
        /// Mobile and Fax are Phone descriptors under new names, shared by every subclass, so all
        /// the maps refer to the same instances.
        /// </summary>
        internal static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static AddressBookFieldDescriptor Fax = AddressBookFieldDescriptor.Phone.CloneWithNewName("Fax");

        public TopdeskRecordType(ICrmAddin addin, string id, string name, bool canCreate, RelatedDataRecordType[] relatedTypes = null)
        : base(addin, id, name, canCreate, false, relatedTypes, false)
        {
        }

        // TOPdesk records are searched in the add-in's cache (ICursorFeature); there is no live search.
        public override System.Threading.Tasks.Task<IEnumerable<AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters) =>
            throw new NotSupportedException();

        public override AddressBookRecord GetAddressBookRecordFromJson(JObject json)
        {
            var addin = Addin as TopdeskAddin;
            var abr = base.GetAddressBookRecordFromJson(json);
            foreach (var f in abr.Fields)
            {
                if (f.Descriptor.FieldType == FieldType.Image)
                {
                    if (f.Value is string uri && !string.IsNullOrEmpty(uri))
                    {
                        // The field value becomes the download for this record's "id". The cursor
                        // calls AwaitPhotosAsync on the record before queuing it.
                        f.Value = addin.Client.DownloadAvatarAsync(Id, (string)json["id"]);
                    }
                }
            }
            return new AddressBookRecord(this, abr.Id, abr.Fields.ToArray());
        }
    }
}
