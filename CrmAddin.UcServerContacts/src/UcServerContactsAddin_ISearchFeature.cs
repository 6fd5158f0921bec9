/*
 * Maps the address-book features onto the UC server's contact calls. Search, Save and Delete each
 * run through TryOrRetry. Records are built from server packets by one mapping method, which also
 * produces blank records. Save sends the same fields that the mapping reads, and GetActions offers
 * show and edit actions of kind ApplicationToPerform.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Device.UcServer.Client;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace CrmAddin.UcServerContacts
{
    public partial class UcServerContactsAddin
    {
        public Task<AddressBookRecord[]> Search(SearchParameters searchParameters) => TryOrRetry(async client =>
        {
            DbPacket plist;
            // A non-empty Id takes precedence, and the query and telephone number are then
            // ignored.
            if (!searchParameters.Id.IsNullOrEmpty())
            {
                plist = await client.GetContact(searchParameters.Id);
            }
            else
            {
                var q = searchParameters.Query;
                if (searchParameters.TelephoneNumber != null)
                {
                    // A telephone number replaces the free-text query. International numbers use
                    // Tel, and all others use the dial string.
                    q = searchParameters.TelephoneNumber.International
                        ? searchParameters.TelephoneNumber.Tel
                        : searchParameters.TelephoneNumber.DialString;
                }
                plist = await client.FetchContacts(q, string.Empty, string.Empty);
            }
            var l = new List<AddressBookRecord>();
            // Both replies are read the same way, from the Entities sub-packet, and each entry
            // there becomes one record.
            foreach(var p in plist.SubPacket("Entities"))
            {
                l.Add(CreateEmptyRecordWithParams(p));
            }
            return l.ToArray();
        });

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // Only the id of the add-in's own record type is accepted; any other id throws.
            if (typeId != _ucContactRecordType.Id)
            {
                throw new System.InvalidOperationException("Wrong type " + typeId);
            }

            return CreateEmptyRecordWithParams();
        }

        /// <summary>
        /// With no packet, the id is null and every field is an empty string, which gives a new
        /// unsaved record. With a packet, any key that yields null also becomes an empty string;
        /// for example, Address\Main\Town fills City.
        /// </summary>
        private AddressBookRecord CreateEmptyRecordWithParams(DbPacket p = null)
        {
            var id = p?.GetString("Id");
            var fields = new[]
            {
                new AddressBookField(AddressBookFieldDescriptor.ContactName, p?.GetString("Contact") ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, p?.GetString("Company") ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.ContactType, p?.GetString("Type") ?? string.Empty),
                new AddressBookField(Phone1, p?.GetString("Telephone\\Phone1") ?? string.Empty),
                new AddressBookField(Phone2, p?.GetString("Telephone\\Phone2") ?? string.Empty),
                new AddressBookField(Phone3, p?.GetString("Telephone\\Phone3") ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.Email, p?.GetString("Email") ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.Address, p?.GetString("Address\\Main\\Street") ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.City, p?.GetString("Address\\Main\\Town") ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode, p?.GetString("Address\\Main\\PostalCode") ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.Website, p?.GetString("Web") ?? string.Empty),
                new AddressBookField(AddressBookFieldDescriptor.Notes, p?.GetString("Notes") ?? string.Empty),
            };
            return new AddressBookRecord(_ucContactRecordType, id, fields);
        }

        public Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord) => TryOrRetry(async client =>
        {
            // The arguments follow the order of the server call, which puts Website before Email,
            // unlike the record's field order.
            var result = await client.CreateOrUpdateContact(addressBookRecord.Id,
                addressBookRecord.ContactName,
                addressBookRecord.CompanyName,
                addressBookRecord.ContactType,
                addressBookRecord.GetValue<string>(Phone1),
                addressBookRecord.GetValue<string>(Phone2),
                addressBookRecord.GetValue<string>(Phone3),
                addressBookRecord.Address,
                addressBookRecord.City,
                addressBookRecord.PostalCode,
                addressBookRecord.Website,
                addressBookRecord.Email,
                addressBookRecord.Notes);
            
            // An empty Id means the server created the contact. The new id is read from the
            // reply's lowercase "id" key and assigned to the record; otherwise the record is
            // returned unchanged.
            if (addressBookRecord.Id.IsNullOrEmpty())
            {
                var id = result.Value["id"];
                return addressBookRecord.AssignId(id);
            }
            return addressBookRecord;

        });

        /// <summary>
        /// Deletion sends only the Id; the rest of the record is not passed.
        /// </summary>
        public Task Delete(AddressBookRecord addressBookRecord) => TryOrRetry(client => client.DeleteContact(addressBookRecord.Id));

        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            // Both actions use the kind ApplicationToPerform and differ only in their common
            // action name and display text.
            return new[]
            {
                new AddinAction(addinRecord, nameof(AddinAction.CommonActions.ShowRecord), AddinActionKind.ApplicationToPerform) {DisplayText = "Show Contact"},
                new AddinAction(addinRecord, nameof(AddinAction.CommonActions.ShowRecordInEditMode), AddinActionKind.ApplicationToPerform) {DisplayText = "Edit Contact"}
            };
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Every call throws, whatever action is passed.
            throw new System.NotSupportedException("Application to perform!");
        }
    }
}
